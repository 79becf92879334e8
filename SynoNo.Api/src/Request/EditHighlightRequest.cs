/*
 * Fields sent as form data by UpdateCloudHighlight to change the highlight identified by
 * HighlightId.
 */
namespace SynoNo.Api.Request
{
	public class EditHighlightRequest
	{
		public string Name { get; set; }
		public int? TeamId { get; set; }
		public int OrganisationId { get; set; }
		public int[] TagIds { get; set; }
		public int HighlightId { get; set; }
		public int? ExternalTeamId { get; set; }
	}
}
