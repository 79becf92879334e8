// Replacement for Acr.UserDialogs: shows the dialogs through Xamarin.Forms' own page dialogs on the
// page really shown; a toast is written to the console.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Entry point: UserDialogs.Instance.
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        private static object _activity;

        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Called by the Android head with its activity; only kept, as the Forms pages show the dialogs.
        /// </summary>
        public static void Init(object activity)
        {
            _activity = activity;
        }

        public Task AlertAsync(string message, string title = null, string okText = "OK")
            => Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayAlert(title, message, okText));

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = "OK", string cancelText = "Cancel")
            => Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayAlert(title, message, okText, cancelText));

        public async Task<PromptResult> PromptAsync(string message, string title = null, string okText = "OK",
            string cancelText = "Cancel", string placeholder = "", InputType inputType = InputType.Default)
        {
            var text = await Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayPromptAsync(title, message, okText,
                cancelText, placeholder, -1, KeyboardFor(inputType)));
            return new PromptResult(text != null, text ?? string.Empty);
        }

        /// <summary>
        /// The cancel token is not observed: a Forms page dialog cannot be withdrawn.
        /// </summary>
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive,
            CancellationToken? cancelToken = null, params string[] buttons)
            => Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayActionSheet(title, cancel, destructive, buttons));

        public void Toast(ToastConfig config)
        {
            Console.WriteLine($"[Toast {config.Duration.TotalSeconds:0.#}s] {config.Message}");
        }

        private static Keyboard KeyboardFor(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.EmailAddress:
                    return Keyboard.Email;
                case InputType.Number:
                case InputType.DecimalNumber:
                    return Keyboard.Numeric;
                case InputType.Name:
                    return Keyboard.Create(KeyboardFlags.CapitalizeWord);
                default:
                    return Keyboard.Default;
            }
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the main page, descending through
        /// navigation stacks, flyout (master-detail) details and selected tabs.
        /// </summary>
        private static Page CurrentPage()
        {
            var page = Application.Current?.MainPage
                ?? throw new InvalidOperationException("No page is shown to put a dialog on.");
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                Page next;
                if (page is NavigationPage navigationPage)
                    next = navigationPage.CurrentPage;
                else if (page is FlyoutPage flyoutPage)
                    next = flyoutPage.Detail;
                else if (page is TabbedPage tabbedPage)
                    next = tabbedPage.CurrentPage;
                else
                    next = null;
                if (next == null || next == page)
                    return page;
                page = next;
            }
        }
    }
}
