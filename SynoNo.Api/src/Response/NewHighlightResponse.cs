/*
 * Reply to an upload giving the new highlight's id and media URLs.
 */
namespace SynoNo.Api.Response
{
	public class NewHighlightResponse
	{
		public int HighlightId { get; set; }
		public string VideoUrl { get; set; }
		public string ThumbnailUrl { get; set; }
	}
}
