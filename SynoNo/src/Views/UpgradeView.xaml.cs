/*
 * Content view built from compiled XAML whose tap handler opens the address in
 * AppSettings.TermsUrl in the browser.
 */
using System;
using SynoNo.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpgradeView : ContentView
    {
        public UpgradeView()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Awaiting lets the handler return to the UI thread while the browser opens.
            await Xamarin.Essentials.Browser.OpenAsync(AppSettings.TermsUrl);
        }
    }
}
