/*
 * Code-behind for a page that shows one highlight through a view model taken from the service
 * locator and set as its binding context. The constructor keeps the starting id. OnAppearing loads
 * the highlight and subscribes to screen-metric changes, and OnDisappearing unsubscribes. Turning
 * to landscape starts the video, and tapping a list item selects that highlight.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using SynoNo.Abstractions;
using SynoNo.Data.PersistenceModels;
using SynoNo.Extensions;
using SynoNo.Services;
using SynoNo.ViewModels.ManageHighlight;

namespace SynoNo.Pages.ManageHighlight
{
    public partial class ManageAndShare : IRotate
    {
        /// <summary>
        /// Starting id, used only while the view model's HighlightId is not yet positive.
        /// </summary>
        private readonly int _highlightId;
        private ManageAndShareViewModel _vm;
        private DeviceDisplayService _deviceDisplayService;

        public ManageAndShare(int highlightId)
        {
            _highlightId = highlightId;

            InitializeComponent();

            PageExtensions.SetBackButtonTitle(this, "");

            _vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<ManageAndShareViewModel>();

            BindingContext = _vm;


            _deviceDisplayService = CommonServiceLocator.ServiceLocator.Current.GetInstance<DeviceDisplayService>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so the handler is attached only while
            // the page is visible.
            _deviceDisplayService.UnSubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);
        }

        private async void DeviceDisplayOnScreenMetricsChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            // Only landscape starts playback; going back to portrait does nothing here.
            if (e.DisplayInfo.Orientation == DisplayOrientation.Landscape)
            {
                await _vm.PlayVideoAsync(true);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reloads on every appearance, so edits made on another page show up when the user
            // comes back; once one is loaded, the highlight on screen is reloaded, which may be one
            // chosen from the list below.
            _vm.Load(_vm.HighlightId > 0 ? _vm.HighlightId : _highlightId);

            _deviceDisplayService.SubscribeScreenMetricsChanged(DeviceDisplayOnScreenMetricsChanged);
        }

        private async void FlowListView_OnFlowItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not a Highlight are ignored.
            if (e.Item is Highlight highlight)
            {
                await _vm.SelectHighlightAsync(highlight.Id);
            }
        }

        public Orientation SupportedOrientation => Orientation.All;
    }
}
