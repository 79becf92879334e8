// Stand-in for Xamarin.Auth: there is no sign-in service here. The sign-in UI does nothing and no request
// reaches a provider, so Completed reports a signed-in account only when a caller raises it
// (OnSucceeded). AccountStore keeps accounts in memory for the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; }
    }

    /// <summary>One store for the process; an account is kept per user name and service.</summary>
    public class AccountStore
    {
        private static readonly List<KeyValuePair<string, Account>> _accounts = new List<KeyValuePair<string, Account>>();

        public static AccountStore Create() => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (_accounts) return _accounts.Where(a => a.Key == serviceId).Select(a => a.Value).ToList();
        }

        public void Save(Account account, string serviceId)
        {
            lock (_accounts)
            {
                _accounts.RemoveAll(a => a.Key == serviceId && a.Value.Username == account.Username);
                _accounts.Add(new KeyValuePair<string, Account>(serviceId, account));
            }
        }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) => Account = account;

        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) => Message = message;

        public string Message { get; }
    }

    public abstract class Authenticator
    {
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        /// <summary>An intent that names no activity: starting it shows nothing and signs nobody in.</summary>
        public Intent GetUI(Context context) => new Intent();
        public virtual void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        public virtual void OnCancelled() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));
        public virtual void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
    }

    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class OAuth2Authenticator : Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl,
            GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false) { }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false) { }
    }

    /// <summary>Never made here: no request gets an answer.</summary>
    public class Response
    {
        private Response() { }

        public string GetResponseText() => null;
    }

    public class OAuth2Request
    {
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account) { }

        /// <summary>Fails: the stand-in reaches no provider.</summary>
        public Task<Response> GetResponseAsync()
        {
            var source = new TaskCompletionSource<Response>();
            source.SetException(new InvalidOperationException("Xamarin.Auth stand-in: there is no sign-in service to ask"));
            return source.Task;
        }
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        /// <summary>Shows the (empty) sign-in UI: the user can never finish signing in here.</summary>
        public void Login(Authenticator authenticator) => Console.WriteLine("[sign-in] the Xamarin.Auth stand-in cannot sign in");
    }
}
