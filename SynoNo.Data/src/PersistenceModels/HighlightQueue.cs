/*
 * SQLite row that queues a highlight request, linked to its Highlight by HighlightId, with its
 * creation time set by Base's constructor.
 */
using SynoNo.Core.Enums;
using SQLite;

namespace SynoNo.Data.PersistenceModels {
    public class HighlightQueue : Base
    {
		[PrimaryKey, AutoIncrement]        
		public int Id { get; set; }
        public int RequestedHighlightLength { get; set; }
        public string HighlightClipLastSection { get; set; }
        public string HighlightClipFirstSection { get; set; }
        public int HighlightId { get; set; }
    }
}
