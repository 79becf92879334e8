/*
 * Drives sign-in through the account service taken from the container. Starting a provider login
 * answers nothing until the authenticator it set up finishes. A cancel answers false and stores no
 * account. A completed Google sign-in answers true and is then found locally under Google only.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Managers;
using SynoNo.Services;
using Xamarin.Auth;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class AccountServiceTests
    {
        [Fact]
        public async Task SignIn_WaitsForTheProvider_CancelStoresNothing_CompletedGoogleIsFoundLocally()
        {
            await using var phone = await Phone.StartAsync();
            // Nothing in the app sets the Google client settings; the build's configuration would.
            AppSettings.GoogleAuthClientId = "test-client";
            AppSettings.GoogleAuthRedirectUrl = "com.synono.test:/oauth2redirect";
            var accounts = ServiceLocator.Current.GetInstance<IAccountService>();
            var answers = new List<string>();
            // Records each answer as its flag and user name. A null account leaves the name empty,
            // which is why the cancel answer reads "False " with a trailing space.
            Task Answer(bool ok, Account account)
            {
                answers.Add(ok + " " + account?.Username);
                return Task.CompletedTask;
            }

            accounts.LoginFacebook(Answer);
            accounts.LoginGoogle(Answer);
            Assert.Empty(answers);

            // Two logins are pending, yet only one answer arrives, because the cancel goes to the
            // authenticator that AuthenticationState currently holds.
            AuthenticationState.Authenticator.OnCancelled();
            Assert.Equal(new[] { "False " }, answers);
            Assert.Null(accounts.GetLocalAccount(AuthProvider.Google));

            accounts.LoginGoogle(Answer);
            AuthenticationState.Authenticator.OnSucceeded(new Account("eve@example.org", new Dictionary<string, string> { ["access_token"] = "t" }));
            Assert.Equal("True eve@example.org", answers[1]);
            Assert.Equal("eve@example.org", accounts.GetLocalAccount(AuthProvider.Google)?.Username);
            Assert.Null(accounts.GetLocalAccount(AuthProvider.Facebook));
        }
    }
}
