/*
 * Profile returned by GetUserProfileAsync; FullName joins the first and last name with a space.
 */
namespace SynoNo.Api.Response
{
	public class SynoNoProfileResponse
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string FullName => FirstName + " " + LastName;
		public string Id { get; set; }
	}
}
