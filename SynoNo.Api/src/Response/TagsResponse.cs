/*
 * Tag id and name returned by tag searches.
 */
namespace SynoNo.Api.Response
{
	public class TagsResponse
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
