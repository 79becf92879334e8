/*
 * Maps the app's dialog interface onto Acr.UserDialogs: alerts, confirmations, text prompts,
 * toasts and action sheets. Every method puts the title first, while the UserDialogs calls take
 * the message first, so the arguments are reordered when they are passed on. Prompt input types
 * and results are converted between the app's Arc types and the library's types.
 */
using System.Drawing;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SynoNo.Core.Abstractions;

namespace SynoNo.Services
{
    public class DialogService : IDialogService
    {
        public Task AlertNotConnected()
        {
            // A fixed offline alert that goes through AlertAsync like any other alert.
            return AlertAsync("Offline", "You must have an active internet connection. Please check your connection and try again.", "OK");
        }

        public Task AlertAsync(string title, string message, string okText)
            => UserDialogs.Instance.AlertAsync(message, title, okText);

        public Task<bool> ConfirmAsync(string title, string message, string okText, string cancelText)
            => UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText);

        public async Task<ArcPromptResult> PromptAsync(string title, string message, string okText, string cancelText,
            ArcInputType inputType)
        {
            // Any ArcInputType that has no case below keeps InputType.Default.
            var type = InputType.Default;
            switch (inputType)
            {
                case ArcInputType.Email:
                    type = InputType.EmailAddress;
                    break;
                case ArcInputType.Number:
                    type = InputType.Number;
                    break;
                case ArcInputType.DecimalNumber:
                    type = InputType.DecimalNumber;
                    break;
                case ArcInputType.Password:
                    type = InputType.Password;
                    break;
                case ArcInputType.Name:
                    type = InputType.Name;
                    break;
            }

            var result =
                await UserDialogs.Instance.PromptAsync(message, title, okText, cancelText, inputType: type);
            // The library result is copied into ArcPromptResult, so callers never depend on the
            // UserDialogs result type.
            return new ArcPromptResult()
            {
                Ok = result.Ok,
                Text = result.Text,
                Value = result.Value
            };
        }

        public void Toast(string message, bool isError = false)
        {
            // Error toasts are red and all others green, with white text, and each one stays for
            // four seconds.
            UserDialogs.Instance.Toast(new ToastConfig(message)
            {
                BackgroundColor = isError ? Color.Red : Color.Green,
                MessageTextColor = Color.White,
                Duration = System.TimeSpan.FromSeconds(4)
            });
        }

        /// <param name="cancel">Cancel Text</param>
        /// <param name="destructive">Destructive (Positive Action) text</param>
        /// <param name="buttons">Other buttons</param>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons)
            => UserDialogs.Instance.ActionSheetAsync(title, cancel, destructive, null, buttons);
    }
}
