/*
 * One uploaded highlight in the history list; ApprovedOnUtc and TeamId may be null.
 */
using System;

namespace SynoNo.Api.Response
{
	public class HistoryItem
	{
		public int HighlightId { get; set; }
		public string VideoUrl { get; set; }
		public string ThumbnailUrl { get; set; }
		public DateTime? ApprovedOnUtc { get; set; }
		public string Name { get; set; }
		public int OrganisationId { get; set; }
		public string OrganisationName { get; set; }
		public int? TeamId { get; set; }
		public DateTime UploadedOnUtc { get; set; }
	}
}
