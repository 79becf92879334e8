/*
 * Holds an access token, its refresh token and the UTC moment it expires.
 */
using System;
using SynoNo.Core.Abstractions;

namespace SynoNo.Api.Client
{
	public class HttpToken : IToken
	{
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		public DateTime ExpiresAtUtc { get; set; }
	}
}
