/*
 * SQLite row linking a highlight to a tag, and storing the tag's name alongside its id.
 */
using SynoNo.Core.Models;
using SQLite;

namespace SynoNo.Data.PersistenceModels
{
    public class HighlightTag
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int HighlightId { get; set; }
        public int TagId { get; set; }
        public string TagName { get; set; }
    }
}
