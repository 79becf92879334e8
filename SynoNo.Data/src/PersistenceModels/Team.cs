/*
 * SQLite row for a team belonging to an organisation.
 */
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class Team
    {
        /// <summary>
        /// PkId is the local auto-increment key; TeamId and ExternalTeamId are separate nullable
        /// ids, not keys.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int PkId { get; set; }
        public int OrganisationId { get; set; }
        public int SortOrder { get; set; }
        public string Grade { get; set; }
        public string Sport { get; set; }
        public int Year { get; set; }
        public string TeamName { get; set; }
        public string DisplayName { get; set; }
        public int? ExternalTeamId { get; set; }
        public int? TeamId { get; set; }
    }
}
