/*
 * FullName joins the names with a space, so two null names give a single space.
 */
namespace SynoNo.Api.Response
{
	public class SportyProfileResponse
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string EmailAddress { get; set; }
		public string FullName => FirstName + " " + LastName;
	}
}
