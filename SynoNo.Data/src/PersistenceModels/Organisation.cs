/*
 * SQLite row for an organisation; Id is supplied by the caller, not auto-incremented.
 */
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class Organisation
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string LogoUrl { get; set; }

        public int UserId { get; set; }
    }
}
