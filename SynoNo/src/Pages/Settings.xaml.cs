/*
 * Builds the settings page from its compiled XAML and binds it to a SettingsViewModel obtained
 * from the shared service locator.
 */
using SynoNo.Controls;
using SynoNo.ViewModels;
using CommonServiceLocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        private readonly SettingsViewModel _vm;

        public Settings()
        {
            InitializeComponent();
            // The service locator must already have a SettingsViewModel registered before this
            // page is constructed.
            _vm = ServiceLocator.Current.GetInstance<SettingsViewModel>();
            BindingContext = _vm;
        }
    }
}
