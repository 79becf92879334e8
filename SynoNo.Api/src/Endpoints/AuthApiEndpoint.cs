/*
 * Wraps the account calls: login by password or external provider, token refresh, registration,
 * password recovery and profile changes. The token-producing methods post form data to api/token,
 * map the TokenResponse to an HttpToken, store it in the shared wrapper through SetToken and
 * return it, so later requests on any endpoint carry it. They return null when the wrapper reports
 * no connection, and server errors arrive as the exceptions thrown by HttpWrapper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SynoNo.Api.Client;
using SynoNo.Api.Request;
using SynoNo.Api.Response;
using SynoNo.Core.Abstractions;
using SynoNo.Core.Enums;
using static SynoNo.Core.Extensions.ObjectExtensions;

namespace SynoNo.Api.Endpoints
{
	public class AuthApiEndpoint
	{
		private readonly IHttpWrapper _http;

		public AuthApiEndpoint(IHttpWrapper http)
		{
			_http = http;
		}

		public async Task<SynoNoProfileResponse> GetUserProfileAsync()
		{
			return await _http.Get<SynoNoProfileResponse>($"api/v1/highlightuser/details");
		}

		public async Task<IToken> RefreshTokenAsync(string refreshToken)
		{
			var values = new Dictionary<string, string>()
			{
				{"refresh_token", refreshToken},
				{"grant_type", "refresh_token"},
				{"auth_type", "highlight"}
			};

			// The dictionary becomes the form field list through ToHttpCompatibleKeyValues before
			// it is posted.
			var response = await _http.Post<TokenResponse>("api/token", values.ToHttpCompatibleKeyValues());
			// Null here means the wrapper was offline or the body deserialised to null; the stored
			// token is then left unchanged.
			if (response == null) return null;

			// Expiry is computed on the local clock when the reply arrives: an ExpiresIn of 3600
			// gives a time one hour after DateTime.UtcNow.
			var token = new HttpToken
			{
				RefreshToken = response.RefreshToken, AccessToken = response.AccessToken, ExpiresAtUtc = DateTime.UtcNow.AddSeconds(response.ExpiresIn)
			};

			// Stored before returning so the next request already sends the new access token.
			SetToken(token);

			return token;
		}

		public async Task<IToken> LoginAsync(string username, string password, AuthProvider authProvider)
		{
			var values = new Dictionary<string, string>()
			{
				{"Username", username},
				{"Password", password},
				{"grant_type", "password"},
				{"auth_type", "highlight"}
			};

			// Only the Sporty provider adds a provider field; any other AuthProvider value sends
			// the plain credentials.
			if (authProvider == AuthProvider.Sporty)
				values.Add("provider", "sporty");

			var response = await _http.Post<TokenResponse>("api/token", values.ToHttpCompatibleKeyValues(), false);
			if (response == null) return null;

			var token = new HttpToken
			{
				RefreshToken = response.RefreshToken, AccessToken = response.AccessToken, ExpiresAtUtc = DateTime.UtcNow.AddSeconds(response.ExpiresIn)
			};

			SetToken(token);

			return token;
		}

		public async Task<bool> RegisterAsync(RegisterRequest registration)
		{
			// The registration object itself is converted to form fields; the bool comes from the
			// response body, or is false when offline.
			return await _http.Post<bool>("api/v1/highlightuser/register", registration.ToHttpCompatibleKeyValues(), false);
		}

		public async Task<IToken> LoginFacebookAsync(string accessToken)
		{
			// Facebook and Google logins send the provider's access token in place of credentials,
			// with the same grant and auth types as a password login.
			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("provider", "facebook"));
			values.Add(new KeyValuePair<string, string>("access_token", accessToken));
			values.Add(new KeyValuePair<string, string>("grant_type", "password"));
			values.Add(new KeyValuePair<string, string>("auth_type", "highlight"));

			var response = await _http.Post<TokenResponse>("api/token", values, false);
			if (response == null) return null;

			var token = new HttpToken
			{
				AccessToken = response.AccessToken, ExpiresAtUtc = DateTime.UtcNow.AddSeconds(response.ExpiresIn), RefreshToken = response.RefreshToken
			};
			SetToken(token);

			return token;
		}

		public async Task<IToken> LoginGoogleAsync(string accessToken)
		{
			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("provider", "google"));
			values.Add(new KeyValuePair<string, string>("access_token", accessToken));
			values.Add(new KeyValuePair<string, string>("grant_type", "password"));
			values.Add(new KeyValuePair<string, string>("auth_type", "highlight"));

			var response = await _http.Post<TokenResponse>("api/token", values, false);
			if (response == null) return null;

			var token = new HttpToken
			{
				AccessToken = response.AccessToken, ExpiresAtUtc = DateTime.UtcNow.AddSeconds(response.ExpiresIn), RefreshToken = response.RefreshToken
			};
			SetToken(token);

			return token;
		}

		public void SetToken(IToken token)
		{
			_http.SetToken(token);
		}

		public async Task<string> ForgotSportyPasswordAsync(string username)
		{
			// Escaping keeps characters such as + or & in the username from altering the query
			// string.
			return await _http.Get<string>("api/v1/user/forgotpassword?username=" + Uri.EscapeDataString(username));
		}

		public async Task<string> ForgotPasswordAsync(string email)
		{
			return await _http.Get<string>("api/v1/highlightuser/forgotpassword?email=" + Uri.EscapeDataString(email));
		}

		public async Task<bool> ResetForgottenPasswordAsync(string email, string password, string pin)
		{
			var values = new Dictionary<string, string>()
			{
				{"Email", email}, {"Password", password}, {"ResetToken", pin},
			};

			return await _http.Post<bool>("api/v1/highlightuser/updateforgottenpassword", values.ToHttpCompatibleKeyValues(), false);
		}

		/// <summary>
		/// Deserialises the reply with no target type, so the caller gets whatever JSON shape the
		/// validation path returns.
		/// </summary>
		public async Task<object> IsUsernameUnique(string username)
		{
			var values = new List<KeyValuePair<string, string>>();
			values.Add(new KeyValuePair<string, string>("ProfileData.UserName", username));
			return await _http.Post<object>("Validation/IsUsernameUnique", values, false);
		}

		/// <summary>
		/// Carries the Bearer token from the last SetToken, if there was one.
		/// </summary>
		public async Task<bool> ChangeEmail(string email)
		{
			var values = new Dictionary<string, string>()
			{
				{"Email", email}
			};
		
			return await _http.Post<bool>("api/v1/highlightuser/changeemail", values.ToHttpCompatibleKeyValues(), false);
		}

		/// <summary>
		/// Like ChangeEmail, this is sent with whatever token the wrapper currently holds.
		/// </summary>
		public async Task<bool> ChangePassword(string oldPassword, string newPassword)
		{
			var values = new Dictionary<string, string>()
			{
				{"OldPassword", oldPassword},
				{"NewPassword", newPassword},
			};

			return await _http.Post<bool>("api/v1/highlightuser/changepassword", values.ToHttpCompatibleKeyValues(), false);
		}
	}
}
