/*
 * Token reply mapped from snake_case JSON; ExpiresIn is the lifetime in seconds that is added to
 * the current time to give ExpiresAtUtc.
 */
using Newtonsoft.Json;

namespace SynoNo.Api.Response
{
	public class TokenResponse
	{
		[JsonProperty("access_token")]
		public string AccessToken { get; set; }

		[JsonProperty("expires_in")]
		public int ExpiresIn { get; set; }

		[JsonProperty("refresh_token")]
		public string RefreshToken { get; set; }
	}
}
