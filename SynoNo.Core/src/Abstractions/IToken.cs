/*
 * Holds an access token, a refresh token and their expiry in UTC.
 */
using System;

namespace SynoNo.Core.Abstractions
{
    public interface IToken
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime ExpiresAtUtc { get; set; }
    }
}
