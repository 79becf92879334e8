/*
 * Registration fields converted to form data by RegisterAsync.
 */
namespace SynoNo.Api.Request
{
	public class RegisterRequest
	{
		public virtual string Password { get; set; }
		public virtual string ConfirmPassword { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
	}

}
