/*
 * SQLite row recording a version number, with a flag marking it as ignored.
 */
using SynoNo.Core.Models;
using SQLite;
using System;

namespace SynoNo.Data.PersistenceModels
{
    public class Version : BindableModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string VersionNumber { get; set; } 
        public bool HasIgnored { get; set; }
    }
}
