/*
 * Displays the view model's highlights in a list bound to the page, and reloads them each time the
 * page appears and whenever a login-changed message arrives while the page is visible.
 * Screen-metric and message subscriptions are added in OnAppearing and removed in OnDisappearing,
 * so the two must stay paired. Turning the device to landscape runs the view model's new-highlight
 * command unless BlockUsage is set. Tapping a highlight opens its edit-and-share flow, and filter
 * text is passed to the view model.
 */
using System.Linq;
using SynoNo.Abstractions;
using SynoNo.Core;
using SynoNo.Data.PersistenceModels;
using SynoNo.Extensions;
using SynoNo.Services;
using SynoNo.ViewModels.Organisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SynoNo.Pages.Organisation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganisationHighlights : ContentPage, IRotate
    {
        private readonly OrganisationHighlightsViewModel _vm;
        private readonly DeviceDisplayService _deviceDisplayService;
        private bool _blockUsage;

        public OrganisationHighlights()
        {
            InitializeComponent();

            this.SetBackButtonTitle("");
            
            // Announces this page as an IRotate to subscribers of the rotation message;
            // SupportedOrientation below reports all orientations.
            MessagingCenter.Send<IRotate>(this, MessagingKeys.ChangeRotation);

            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<OrganisationHighlightsViewModel>();

            _vm.ToggledSearch += VmOnToggledSearch;

            BindingContext = _vm;
            _deviceDisplayService =
                            CommonServiceLocator.ServiceLocator.Current.GetInstance<DeviceDisplayService>();
        }

        private void VmOnToggledSearch(object sender, bool e)
        {
            // Scrolls only when the search is turned on and the list has items, since First()
            // would throw on an empty sequence.
            if (e && _vm.Highlights.Any())
            {
                HighlightsList.FlowScrollTo(_vm.Highlights.First(),ScrollToPosition.End, true);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _deviceDisplayService.SubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);
            // Registered on each appearance and removed in OnDisappearing, so repeated appearances
            // do not stack duplicate reload handlers.
            MessagingCenter.Subscribe<object>(this, MessagingKeys.LoginChanged, (o) => {
                _vm.Load();
            });
            _vm.CheckPermissions();
            _vm.Load();
        }

        public bool BlockUsage
        {
            get { return _blockUsage; }
            set
            {
                // Raises no notification when the value is unchanged, so bindings hear only of
                // real changes.
                if (_blockUsage == value)
                    return;
                _blockUsage = value;
                OnPropertyChanged();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _deviceDisplayService.UnSubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);
            MessagingCenter.Unsubscribe<object>(this, MessagingKeys.LoginChanged);
        }

        private async void FlowListView_OnFlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is Highlight highlight)
                await _vm.EditAndSharePageAsync(highlight);
        }

        public Orientation SupportedOrientation => Orientation.All;

        private void DeviceDisplayOnScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Only a change into landscape starts the camera; returning to portrait does nothing.
            if (e.DisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                LoadCamera();
            }
        }

        private void LoadCamera()
        {
            if (BlockUsage)
                return;
            _vm.NewHighlightCommand.Execute(null);
        }

        private void Filter_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _vm.FilterHighlights(e.NewTextValue);
        }
    }
}
