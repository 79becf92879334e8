/*
 * Gathers app-wide configuration: fixed constants, static properties that can be reassigned at
 * runtime, messaging key names and in-app product identifiers. Const values are copied into
 * calling code at build time, while the static properties are read each time they are accessed.
 */
using SynoNo.Core.Enums;

namespace SynoNo.Core
{
    public static class AppSettings
    {
        public const string SportyApiKey = "YOUR_API_KEY";

        public const string InAppPurchasePayload = "YOUR_IN_APP_PURCHASE_PAYLOAD";
        
        public const string AdMobAppIdIos = "YOUR_ADMOB_APP_ID_IOS";
        public const string AdMobAppIdAndroid = "YOUR_ADMOB_APP_ID_ANDROID";


        public const int TrimmedVideoLength = 15;

        public const string TempVideoFolderName = "TempVideo";
        public const string HighlightVideoFolderName = "HighlightVideo";
        
        public static string SportyApiDomain { get; set; } = "https://www.clubportal.example/";
        public static string GoogleAuthClientId { get; set; }
        public static string GoogleAuthRedirectUrl { get; set; }
        public static string PermissionsCompleteKey { get; } = "PermissionsComplete";
        /// <summary>
        /// A string.Format pattern whose {0} receives the highlight id, so id 42 gives an address
        /// ending in id=42.
        /// </summary>
        public static string ShareFormat { get; set; } = "https://www.clubnews.example/?type=highlight&id={0}";
        public static string TermsUrl { get; set; } = "https://www.videoapp.example/terms";
        /// <summary>
        /// Typed as object, so callers that need a string must convert it.
        /// </summary>
        public static object IosAppId { get; } = "YOUR_IOS_APP_ID";

        public static string AdMobInterstitialAdId { get; set; } = "ca-app-pub-3940256099942544/8691691433";
        
        public static string AdMobBannerAdId { get; set; } = "ca-app-pub-3940256099942544/6300978111";
        
        
    }

    public static class MessagingKeys
    {
        /// <summary>
        /// nameof yields the identifier itself, so each key's value equals its name; for example,
        /// OnResume is "OnResume".
        /// </summary>
        public const string OnResume = nameof(OnResume);
        public const string FacebookLogin = nameof(FacebookLogin);
        public const string StartGps = nameof(StartGps);
        public const string TokenExpired = nameof(TokenExpired);
        public const string OrganisationsChanged = nameof(OrganisationsChanged);
        public const string LoginChanged = nameof(LoginChanged);
        public const string ChangeRotation = nameof(ChangeRotation);
    }

    public static class InAppProducts
    {
        public const string OneMonthSubscription = "1_month_pro";
    }
}
