/*
 * SQLite store for HighlightTag rows, using only SqlStore's generic operations.
 */
using Xamarin.Forms;
using System.Linq.Expressions;
using SynoNo.Core.Extensions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Abstractions;

namespace SynoNo.Data.Stores {
    public class HighlightTagStore : SqlStore<HighlightTag>, IHighlightTagStore
    {

    }
}
