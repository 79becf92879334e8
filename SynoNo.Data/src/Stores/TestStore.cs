/*
 * SQLite store for Test rows with only the generic SqlStore operations.
 */
using Xamarin.Forms;
using System.Linq.Expressions;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;

namespace SynoNo.Data.Stores {
    public class TestStore : SqlStore<Test> {
        
    }
}
