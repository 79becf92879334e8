/*
 * Hides the on-screen keyboard for the current Forms activity and clears focus from its window.
 * The class is registered as the IKeyboardHelper dependency.
 */
using Android.Content;
using Android.Views.InputMethods;
using SynoNo.Core.Abstractions;
using Xamarin.Forms;

[assembly: Dependency(typeof(SynoNo.Droid.VideoProcessing.DroidKeyboardHelper))]

namespace SynoNo.Droid.VideoProcessing
{
    public class DroidKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var context = Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputMethodManager != null && context is Android.App.Activity activity)
            {
                // If nothing has focus, the token is null and the hide request is still sent.
                var token = activity.CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);

                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
