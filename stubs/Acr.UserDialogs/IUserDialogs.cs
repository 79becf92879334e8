// Replacement for Acr.UserDialogs: the dialog calls SynoNo makes, with their config/result types.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// The dialogs the app asks for.
    /// </summary>
    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = "OK");

        Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel");

        Task<PromptResult> PromptAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel",
            string placeholder = "", InputType inputType = InputType.Default);

        /// <summary>
        /// Returns the text of the chosen button (cancel or destructive included).
        /// </summary>
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null,
            params string[] buttons);

        void Toast(ToastConfig config);
    }

    /// <summary>
    /// The kind of text a prompt asks for.
    /// </summary>
    public enum InputType
    {
        Default,
        EmailAddress,
        Number,
        DecimalNumber,
        Password,
        Name
    }

    /// <summary>
    /// The answer to a prompt: Ok is false when it was cancelled.
    /// </summary>
    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }

        /// <summary>
        /// Same as Text.
        /// </summary>
        public string Value => Text;
    }

    /// <summary>
    /// A short message shown for a while.
    /// </summary>
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public System.Drawing.Color? BackgroundColor { get; set; }

        public System.Drawing.Color? MessageTextColor { get; set; }

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
    }
}
