/*
 * Boots the app: the constructor sets up the service container, loads the XAML, starts version
 * tracking, hooks the HTTP authorization event, wires the push-notification handlers and then
 * picks the first page. The page choice reads a stored preference and the organisation store. If
 * the permissions flag is missing, a permissions page is shown, and its Closed event reruns the
 * choice. If organisations are stored, a drawer layout with highlights is shown; otherwise an
 * organisation search page is shown.
 */
using Acr.UserDialogs;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Data.Stores;
using SynoNo.Ioc;
using SynoNo.Pages.Organisation;
using SynoNo.Services;
using Plugin.FirebasePushNotification;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SynoNo.Core;
using SynoNo.Pages;

namespace SynoNo
{
    public partial class App : Application
    {

        public App()
        {
            // Runs before Configure and SetFirstPage, which both resolve services through
            // ServiceLocator.
            IocConfig.Initalize();
            InitializeComponent();
            Configure();
            SetupNotficationEvents();
            SetFirstPage();
        }


        private void SetupNotficationEvents()
        {

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                // Only iOS shows an in-app alert; other platforms do nothing with received
                // notifications here.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Alerting it iOS as it doesnt seem possible to have the backend send both the Data and Notification

                    try
                    {
                        // A missing key throws, and the empty catch then skips the alert.
                        var title = p.Data["aps.alert.title"].ToString();
                        var body = p.Data["aps.alert.body"].ToString();

                        // The task is not awaited, so the handler returns while the alert is still
                        // open.
                        UserDialogs.Instance.AlertAsync(body, title);
                    }
                    catch (Exception)
                    {
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                // Subscribes to "All" only when no topic is subscribed yet, so repeated token
                // refreshes add nothing.
                if (!CrossFirebasePushNotification.Current.SubscribedTopics.Any())
                {
                    CrossFirebasePushNotification.Current.Subscribe("All");
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationError += (s, p) =>
            {
            };
        }


        private void Configure()
        {
            VersionTracking.Track();

            ServiceLocator.Current.GetInstance<IHttpWrapper>().AuthorizationFailed += HttpOnAuthorizationFailed;
        }

        private void HttpOnAuthorizationFailed(object sender, EventArgs e)
        {
        }

        public static bool RotationWarningShown { get; set; }


        public void SetFirstPage()
        {
            var navigationService = ServiceLocator.Current.GetInstance<INavigationService>();

            var organisationStore = ServiceLocator.Current.GetInstance<IOrganisationStore>();

            // Any stored value under this key counts as complete; the value itself is never read.
            if (!Preferences.ContainsKey(AppSettings.PermissionsCompleteKey))
            {
                var permissions = new Pages.Permissions();
                // Closing reruns SetFirstPage; if the key still isn't stored, a new permissions
                // page is shown again.
                permissions.Closed += PermissionsPageOnClosed;
                MainPage = permissions;
                return;
            }

            if (organisationStore.Any())
            {
                var masterDetailPage = new MasterDetailPage
                {
                    Title = "",
                    Detail = new NavigationPage(new OrganisationHighlights()),
                    Master = new MainDrawer()
                };

                MainPage = masterDetailPage;

                return;
            }

            // Reached only when permissions are complete but the organisation store is empty.
            var searchForOrganisation = new NavigationPage(new FindOrganisation(false));

            MainPage = searchForOrganisation;

        }

        private void PermissionsPageOnClosed(object sender, EventArgs e)
        {
            SetFirstPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
