/*
 * SQLite store for Version rows, fully qualified so it cannot clash with System.Version.
 */
using SynoNo.Data.Abstractions;
using SynoNo.Data.PersistenceModels;
using System;

namespace SynoNo.Data.Stores
{
    public class VersionStore : SqlStore<SynoNo.Data.PersistenceModels.Version>, IVersionStore 
    {
    }
}
