/*
 * Lets platform code present the sign-in screen for an OAuth2 authenticator.
 */
using Xamarin.Auth;

namespace SynoNo.Abstractions
{
    public interface IOAuthService
    {
        void DisplayUi(OAuth2Authenticator auth);
    }
}
