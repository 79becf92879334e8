/*
 * Account operations on Xamarin.Auth accounts: look up a stored account by provider, start
 * Facebook or Google sign-in, and fetch Facebook details for an account.
 */
using System.Threading.Tasks;
using Xamarin.Auth;
using SynoNo.Core.Enums;
using System;

namespace SynoNo.Services
{
    public interface IAccountService
    {
        Account GetLocalAccount(AuthProvider authProvider);

        /// <summary>
        /// The callback receives a success flag and the resulting account, and returns a task.
        /// </summary>
        void LoginFacebook(Func<bool, Account, Task> authComplete);
        void LoginGoogle(Func<bool, Account, Task> authComplete);

        void DownloadFacebookDetails(Account account);
    }
}
