/*
 * SQLite store for Highlight rows; LastOrDefault takes the last row in the query's unsorted order.
 */
using System.Linq;
using Xamarin.Forms;
using System.Linq.Expressions;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Abstractions;

namespace SynoNo.Data.Stores {
    public class HighlightStore : SqlStore<Highlight>, IHighlightStore
    {
        public Highlight LastOrDefault()
        {
            return this.Table.LastOrDefault();
        }
    }
}
