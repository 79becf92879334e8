/*
 * Upload body serialised to BSON by NewCloudHighlight, carrying raw thumbnail and video bytes
 * along with naming, team and tag choices.
 */
namespace SynoNo.Api.Request
{
	public class NewHighlightRequest
	{
		public string Name { get; set; }
		public int? TeamId { get; set; }
		public int OrganisationId { get; set; }
		public byte[] ThumbnailData { get; set; }
		public byte[] VideoData { get; set; }
		public string VideoFileName { get; set; }
		public int[] TagIds { get; set; }
		public string UserCreatedOnUtc { get; set; }
		public int? ExternalTeamId { get; set; }
	}
}
