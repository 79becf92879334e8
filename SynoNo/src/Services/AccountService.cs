/*
 * Signs users in through Facebook or Google OAuth2 with Xamarin.Auth and keeps each successful
 * account in the platform AccountStore, using the provider's enum name as the service id.
 * GetLocalAccount reads accounts back under that same name, so an account saved by a login is
 * found by a later lookup for the same AuthProvider. Both login methods only present the login UI
 * and then return. The outcome arrives later through the authenticator's Completed event, which
 * saves the account first and then calls authComplete.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Managers;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;

namespace SynoNo.Services
{
    public class AccountService : IAccountService
    {
        public Account GetLocalAccount(AuthProvider authProvider)
        {
            var accountStore = AccountStore.Create();
            // Returns null when nothing has been saved for this provider; if several accounts
            // exist, the first one the store yields wins.
            return accountStore.FindAccountsForService(authProvider.ToString()).FirstOrDefault();
        }

        public void LoginFacebook(Func<bool, Account, Task> authComplete)
        {
            var oauth = new OAuth2Authenticator(
                "YOUR_FACEBOOK_APP_ID",
                "email",
                new Uri("https://m.facebook.com/dialog/oauth/"),
                new Uri("https://www.fieldline.example/signin-facebook"));
            oauth.Completed += (sender, args) =>
            {
                // The save happens before authComplete runs, so the callback can already find the
                // account through GetLocalAccount.
                if (args.IsAuthenticated)
                    AccountStore.Create().Save(args.Account, AuthProvider.Facebook.ToString());
                // authComplete also runs for failed or cancelled logins, with false; the Task it
                // returns is not awaited.
                authComplete(args.IsAuthenticated, args.Account);
            };
            var login = new OAuthLoginPresenter();
            login.Login(oauth);
        }

        public void LoginGoogle(Func<bool, Account, Task> authComplete)
        {
            var oauth = new OAuth2Authenticator(
                AppSettings.GoogleAuthClientId,
                string.Empty,
                // https://developers.google.com/identity/protocols/googlescopes
                "email profile",
                new Uri("https://accounts.google.com/o/oauth2/auth"),
                new Uri(AppSettings.GoogleAuthRedirectUrl),
                new Uri("https://www.googleapis.com/oauth2/v3/token"),
                null,
                true);

            oauth.Completed += (sender, args) =>
            {
                if (args.IsAuthenticated)
                    AccountStore.Create().Save(args.Account, AuthProvider.Google.ToString());
                authComplete(args.IsAuthenticated, args.Account);
            };
            oauth.Error += (sender, args) =>
            {
            };
            // The Google authenticator is stored in AuthenticationState before the login is
            // presented; the Facebook flow does not do this.
            AuthenticationState.Authenticator = oauth;

            var login = new OAuthLoginPresenter();
            login.Login(oauth);
        }

        public void DownloadFacebookDetails(Account account)
        {
            var request = new OAuth2Request("GET",
                new Uri("https://graph.facebook.com/v2.10/me?fields=id,name,email,first_name,last_name,location,birthday,gender"),
                null,
                account);


           // The GET request is signed with the given account's token, and nothing happens when
           // the task faults.
           request.GetResponseAsync().ContinueWith(t =>
            {
                if (!t.IsFaulted)
                {
                    t.Result.GetResponseText();
                }
            });
        }
    }
}
