/*
 * Brings up the Android host. The base activity is created first, then the platform helpers,
 * dialogs and Forms are initialised with this activity, and only then is the shared App loaded.
 * Screen size and orientation changes are declared as handled, so rotating the device doesn't
 * recreate the activity or reload the App.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Plugin.CurrentActivity;

namespace SynoNo.Droid
{
    /// <summary>
    /// Hosts the Forms app; SplashActivity starts it once the splash theme has shown.
    /// </summary>
    [Activity(Label = "SynoNo", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            CrossCurrentActivity.Current.Init(this, bundle);
            UserDialogs.Init(this);
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}
