using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using ClubPortalServer;
using Microsoft.AspNetCore.Builder;
using SynoNo.Core;
using SynoNo.Droid;
using SynoNo.Pages.Organisation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SynoNo.Tests
{
    /// <summary>
    /// The start helper: a fresh phone (own personal folder, preferences, network, portrait) and a
    /// club portal server on 127.0.0.1, then the app started as the launcher starts it. Dialogs are
    /// recorded and answered by Answer (the first choice unless a test says otherwise).
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        private readonly WebApplication _server;
        private readonly HashSet<Page> _appeared = new HashSet<Page>();
        private bool _highlightsShown;

        private Phone(WebApplication server)
        {
            _server = server;
        }

        public string ServerUrl => _server.Urls.First() + "/";
        public List<string> Dialogs { get; } = new List<string>();
        public Func<object, object> Answer { get; set; }

        public static async Task<Phone> StartAsync(bool permissionsDone = true, Action<Phone> beforeLaunch = null)
        {
            var home = Path.Combine(Path.GetTempPath(), "synono-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Preferences.Clear();
            Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            DeviceDisplay.SetOrientation(DisplayOrientation.Portrait);
            App.RotationWarningShown = false;
            if (Forms.IsInitialized)
            {
                DependencyService.Get<IDeserializer>().SerializePropertiesAsync(new Dictionary<string, object>()).Wait();
            }
            if (permissionsDone)
            {
                Preferences.Set(AppSettings.PermissionsCompleteKey, true);
            }

            var server = ClubPortal.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            var phone = new Phone(server);
            AppSettings.SportyApiDomain = phone.ServerUrl;
            FormsPlatform.DialogHandler = phone.OnDialog;
            beforeLaunch?.Invoke(phone);

            StandInActivityManager.Launch(new SplashActivity());
            Application.Current.PageAppearing += (sender, page) =>
            {
                lock (phone._appeared) phone._appeared.Add(page);
                phone._highlightsShown |= page is OrganisationHighlights;
            };
            Application.Current.PageDisappearing += (sender, page) => { lock (phone._appeared) phone._appeared.Remove(page); };
            lock (phone._appeared) phone._appeared.Add(phone.Shown); // appeared as the app started
            phone._highlightsShown |= phone.Shown is OrganisationHighlights;
            return phone;
        }

        /// <summary>
        /// Rows the phone already holds, written to the app's own database file; call it in
        /// beforeLaunch for what a phone that has been used would have stored.
        /// </summary>
        public static void Store<T>(params T[] rows) where T : new()
        {
            var connection = new SynoNo.Droid.Database.ConnectionManager().NewConnection();
            connection.CreateTable<T>();
            connection.InsertAll(rows);
            connection.Close();
        }

        /// <summary>The app's personal folder on this phone.</summary>
        public static string Documents => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>The page on screen: the drawer's detail and a navigation page's current page.</summary>
        public Page Shown
        {
            get
            {
                var page = Application.Current.MainPage;
                while (true)
                {
                    switch (page)
                    {
                        case MasterDetailPage md:
                            page = md.Detail;
                            continue;
                        case NavigationPage np:
                            page = np.CurrentPage;
                            continue;
                        default:
                            return page;
                    }
                }
            }
        }

        /// <summary>Waits until a T is on screen and has appeared (its OnAppearing has run), as a user sees it.</summary>
        public async Task<T> WaitForPage<T>() where T : Page
        {
            await WaitUntil(() => Shown is T page && HasAppeared(page));
            return (T) Shown;
        }

        private bool HasAppeared(Page page)
        {
            lock (_appeared) return _appeared.Contains(page);
        }

        public static async Task WaitUntil(Func<bool> condition, int seconds = 40)
        {
            for (var waited = 0; !condition(); waited += 50)
            {
                Assert.True(waited < seconds * 1000, "timed out waiting");
                await Task.Delay(50);
            }
        }

        /// <summary>The elements of type T under root, in the order the page lays them out.</summary>
        public static IEnumerable<T> Find<T>(Element root) where T : Element
        {
            foreach (var child in ((IElementController) root).LogicalChildren)
            {
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var inner in Find<T>(child))
                {
                    yield return inner;
                }
            }
        }

        public static void Tap(Element root, string buttonText)
        {
            ((IButtonController) Find<Button>(root).Single(b => b.Text == buttonText)).SendClicked();
        }

        private object OnDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    Dialogs.Add(alert.Title + ": " + alert.Message);
                    return Answer != null ? Answer(dialog) : alert.Accept != null;
                case ActionSheetArguments sheet:
                    Dialogs.Add(sheet.Title + ": " + string.Join(" | ", sheet.Buttons));
                    return Answer != null ? Answer(dialog) : sheet.Buttons.FirstOrDefault();
                case PromptArguments prompt:
                    Dialogs.Add(prompt.Title + ": " + prompt.Message);
                    return Answer?.Invoke(dialog);
                default:
                    return null;
            }
        }

        public async ValueTask DisposeAsync()
        {
            // The app stays in this process: its pages leave the screen, so they stop listening to
            // the display, and the highlights list's delayed clean-up runs before the next phone. Its
            // start-up prompts end with the rotation warning, which must not reach the next phone.
            if (_highlightsShown)
            {
                await WaitUntil(() => App.RotationWarningShown);
            }
            Application.Current.MainPage = new ContentPage();
            await Task.Delay(2500);
            Directory.Delete(Environment.GetEnvironmentVariable("HOME"), true);
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }
}
