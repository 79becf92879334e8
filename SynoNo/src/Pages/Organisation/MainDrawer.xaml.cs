/*
 * Code-behind for a drawer page that binds to a view model taken from the service locator, and on
 * iOS major version 10 or lower gives its main stack a fixed margin.
 */
using System;
using SynoNo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages.Organisation {
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public partial class MainDrawer : ContentPage {

        private readonly MainDrawerViewModel _vm;

        public MainDrawer ( ) {
            InitializeComponent ();
            // The view model must be resolvable from the current service locator when this page is
            // constructed.
            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainDrawerViewModel> ();
            BindingContext = _vm;

            // Example: iOS 10.3 has Major 10 and gets the 30-unit top margin, while iOS 11 keeps
            // its existing margin.
            if ( DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Version.Major <= 10 ) {
                MainStack.Margin = new Thickness ( 20, 30, 20, 0 );
            }
        }

        protected override void OnAppearing ( ) {
            base.OnAppearing ();
        }
    }
}
