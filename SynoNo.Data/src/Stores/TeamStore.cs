/*
 * SQLite store for Team rows, adding bulk deletion by organisation.
 */
using System;
using Xamarin.Forms;
using System.Linq.Expressions;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Abstractions;

namespace SynoNo.Data.Stores
{
    public class TeamStore : SqlStore<Team>, ITeamStore
    {
        public void DeleteForOrg(Int32 orgId)
        {
            // Parameterised SQL removes every team whose OrganisationId matches, in one statement.
            Connection.Execute("DELETE FROM TEAM Where OrganisationId = ?", orgId);
        }
    }
}
