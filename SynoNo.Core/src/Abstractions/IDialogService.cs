/*
 * Declares user dialogs: awaitable alerts, confirmations, action sheets, text prompts and a
 * not-connected alert, plus a synchronous toast that can be flagged as an error.
 */
using System.Threading.Tasks;

namespace SynoNo.Core.Abstractions
{
    public interface IDialogService
    {
        Task AlertNotConnected();
        Task AlertAsync(string title, string message, string okText);
        Task<bool> ConfirmAsync(string title, string message, string okText, string cancelText);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, params string[] buttons);
        void Toast(string message, bool isError = false);
        Task<ArcPromptResult> PromptAsync(string title, string message, string okText, string cancelText,
            ArcInputType inputType);
    }

    /// <summary>
    /// The value PromptAsync returns: one flag and two strings, filled in by the dialog
    /// implementation.
    /// </summary>
    public class ArcPromptResult
    {
        public bool Ok { get; set; }

        public string Text { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// The kind of entry a prompt asks for; Default is the zero value.
    /// </summary>
    public enum ArcInputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url
    }
}
