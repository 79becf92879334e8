/*
 * Keeps one OAuth2 authenticator in a static settable property that the whole app shares.
 */
using Xamarin.Auth;

namespace SynoNo.Managers
{
    public class AuthenticationState
    {
        public static OAuth2Authenticator Authenticator { get; set; }
    }
}
