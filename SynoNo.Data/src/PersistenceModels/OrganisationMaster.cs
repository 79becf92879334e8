/*
 * SQLite row pairing a caller-assigned Id with an organisation name.
 */
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class OrganisationMaster
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
