/*
 * Backs the settings page by showing the app version from VersionTracking and a terms address. It
 * exposes commands to open the terms in the browser, open TestPage, seed sample highlights and
 * switch between the two API environments. The switch rewrites the domain and share-format values
 * in AppSettings, passes the new base URL to the HTTP wrapper and API client resolved through
 * ServiceLocator, sends LoginChanged over MessagingCenter, and recomputes IsUat from the new
 * domain. IsUat and UatProdText therefore follow the domain setting rather than a toggle stored
 * here.
 */
using System;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Core;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages;
using SynoNo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SynoNo.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private readonly ISportyApi _sportyApi;
    private string _version;
        private string _termsUrl;
        private bool _isAdmin;
        private bool _isUat;
        private Xamarin.Forms.Command _uatProdCommand;
        private Xamarin.Forms.Command _termsCommand;
        private Xamarin.Forms.Command _jadenCommand;
        private Xamarin.Forms.Command _testCommand;

        public string Version
        {
            get => _version;
            set
            {
                if (string.Equals(_version, value, StringComparison.Ordinal)) return;
                _version = value;
                OnPropertyChanged();
            }
        }

        public string TermsUrl
        {
            get => _termsUrl;
            set
            {
                if (string.Equals(_termsUrl, value, StringComparison.Ordinal)) return;
                _termsUrl = value;
                OnPropertyChanged();
            }
        }

        public bool IsAdmin
        {
            get => _isAdmin;
            set
            {
                if (_isAdmin == value) return;
                _isAdmin = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// A change also notifies UatProdText, which is computed from this flag.
        /// </summary>
        public bool IsUat
        {
            get => _isUat;
            set
            {
                if (_isUat == value) return;
                _isUat = value; 
                OnPropertyChanged(nameof(UatProdText));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows the direction the next switch takes: while IsUat is true the UAT-to-Prod text is
        /// shown, otherwise the Prod-to-UAT text.
        /// </summary>
        public string UatProdText => IsUat ? "UAT -> Prod" : "Prod -> UAT";

        public Xamarin.Forms.Command UatProdCommand
        {
            get => _uatProdCommand;
            set
            {
                if (Equals(_uatProdCommand, value)) return;
                _uatProdCommand = value;
                OnPropertyChanged();
            }
        }

        public Xamarin.Forms.Command TermsCommand
        {
            get => _termsCommand;
            set
            {
                if (Equals(_termsCommand, value)) return;
                _termsCommand = value;
                OnPropertyChanged();
            }
        }

        public Xamarin.Forms.Command JadenCommand
        {
            get => _jadenCommand;
            set
            {
                if (Equals(_jadenCommand, value)) return;
                _jadenCommand = value;
                OnPropertyChanged();
            }
        }

        public Xamarin.Forms.Command TestCommand
        {
            get => _testCommand;
            set
            {
                if (Equals(_testCommand, value)) return;
                _testCommand = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// Version is read once, at construction. UpdateIsUat runs after the commands are created,
        /// so IsUat starts out matching the current domain setting.
        /// </summary>
        public SettingsViewModel(INavigationService navigationService, DialogService dialogService,
            ISportyApi sportyApi) : base(navigationService, dialogService)
        {
            _sportyApi  = sportyApi;
            Version     = VersionTracking.CurrentVersion;
            TermsUrl    = "www.videoapp.example/terms";
            TestCommand = new Command(TestData);
            TermsCommand = new Command(OpenTerms);
            JadenCommand = new Command(Jaden); 
            UatProdCommand = new Command(UatProd);
            UpdateIsUat();
            SetIsAdmin();
        }

        private void SetIsAdmin()
        {
        }

        private void UpdateIsUat()
        { 
            // IsUat is true whenever the domain setting lacks the host that UatProd writes in its
            // IsUat branch. Any other domain counts as UAT, including one that UatProd never
            // wrote.
            IsUat = !AppSettings.SportyApiDomain.Contains("www.clubsite.example");
        }

        /// <summary>
        /// The branch is chosen by the current IsUat: when true, the production values are written,
        /// otherwise the UAT values. The settings are written first because both clients are then
        /// given AppSettings.SportyApiDomain as their new base URL. LoginChanged is sent next, and
        /// IsUat is recomputed last, which flips it and refreshes UatProdText.
        /// </summary>
        private void UatProd()
        {
            if (IsUat)
            {
                AppSettings.SportyApiDomain = "https://www.clubsite.example/";
                // ShareFormat keeps a {0} placeholder for a highlight id.
                AppSettings.ShareFormat = "https://newsproduction.example/?type=highlight&id={0}";
            }
            else
            {
                AppSettings.SportyApiDomain = "https://uat.clubsite.example/";
                AppSettings.ShareFormat = "https://newsuat.example/?type=highlight&id={0}";
            }

            ServiceLocator.Current.GetInstance<IHttpWrapper>().UpdateBaseUrl(AppSettings.SportyApiDomain);
            ServiceLocator.Current.GetInstance<ISportyApi>().UpdateBaseUrl(AppSettings.SportyApiDomain);
            // The view model is sent cast to object, so only subscribers registered for object
            // senders on the LoginChanged key receive it.
            MessagingCenter.Send((object)this, MessagingKeys.LoginChanged);
            UpdateIsUat();
        }

        /// <summary>
        /// Ignores the command parameter and starts the push without awaiting it, so the command
        /// returns at once.
        /// </summary>
        private void Jaden(object obj)
        {
            var page = new TestPage();
            NavigationService.PushAsync(page, false, true);
        }

        private void OpenTerms()
        {
           Xamarin.Essentials.Browser.OpenAsync(new Uri("https://" + TermsUrl));
        }

        /// <summary>
        /// Adds three sample highlights to a new HighlightStore, all sharing one video link and
        /// stamped with the current UTC time; only the third has an organisation and the Kept
        /// mode.
        /// </summary>
        private void TestData()
        {
            const string testVideoUrl =
                "https://www.quirksmode.org/html5/videos/big_buck_bunny.mp4";
            // Each call creates its own HighlightStore and adds all three records through it.
            var store = new HighlightStore();

            store.Add(new Highlight
            {
                Name              = "Highlight 1",
                Mode              = HighlightType.UserActionRequired,
                CloudThumbUrl     = "https://www.mdx.ac.uk/__data/assets/image/0021/16581/The-science-of-sport-thumb.JPG",
                CreatedOnUtc      = DateTime.UtcNow,
                CloudUrl          = testVideoUrl
            });

            store.Add(new Highlight
            {
                Name              = "Highlight 2",
                Mode              = HighlightType.UserActionRequired,
                CloudThumbUrl     = "https://www.imperial.ac.uk/ImageCropToolT4/imageTool/uploaded-images/IMG_4616--tojpeg_1507902853636_x2.jpg",
                CreatedOnUtc      = DateTime.UtcNow,
                CloudUrl          = testVideoUrl
            });

            store.Add(new Highlight
            {
                Name              = "Highlight 3",
                Organisation      = "Juniorhawks",
                Mode              = HighlightType.Kept,
                CloudThumbUrl     = "https://www.northcross.school.nz/files/5015/0602/8523/Champions_-_Copy.JPG",
                CreatedOnUtc      = DateTime.UtcNow,
                CloudUrl          = testVideoUrl
            });

            // Reached only if all three Add calls return without throwing. The alert is started
            // but not awaited.
            DialogService.AlertAsync("Success", "Test data created", "OK");
        }
    }
}
