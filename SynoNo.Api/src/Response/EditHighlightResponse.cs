/*
 * Reply to a highlight edit, telling whether it was updated.
 */
namespace SynoNo.Api.Response
{
	public class EditHighlightResponse
	{
		public bool Updated { get; set; }
	}
}
