/*
 * One organisation match returned by FindByName.
 */
namespace SynoNo.Api.Response
{
	public class FindNameResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string LogoUrl { get; set; }
    }
}
