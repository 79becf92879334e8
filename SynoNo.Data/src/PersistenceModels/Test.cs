/*
 * Minimal SQLite row with an auto-increment Id and a UTC creation stamp set at construction.
 */
using System;
using SQLite;

namespace SynoNo.Data.PersistenceModels {
    public class Test
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime CreateDateUtc { get; set; }

        public Test()
        {
            CreateDateUtc = DateTime.UtcNow;
        }
    }
}
