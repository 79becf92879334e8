/*
 * Opens the sign-in screen of a Xamarin.Auth OAuth2 authenticator by starting its login UI as an
 * activity on the current Forms context.
 */
using SynoNo.Abstractions;
using Xamarin.Auth;
using Xamarin.Forms;

namespace SynoNo.Droid.Auth
{
    public class OAuthService: IOAuthService
    {
        public void DisplayUi(OAuth2Authenticator auth)
        {
            var ui = auth.GetUI(Forms.Context);
            Forms.Context.StartActivity(ui);
        }
    }
}
