/*
 * Supplies fixed English prompt texts as static read-only properties, so callers read them without
 * creating an instance; each getter returns a literal, except the login prompt, which is built
 * anew on every read.
 */
namespace SynoNo
{
    public class LanguageResources
    {
        public static string ProUpgradeNonSportEditSave { get { return "This file will be saved locally. To export your videos to your gallery or share them with your friends, an upgrade to pro will be required."; } }

        public static string LoginSavePostProPrompt { get { return "Some premium features require you to be logged in. To access all premium features, please login"; } }

        /// <summary>
        /// Rebuilt on each read, with the current device platform from Xamarin.Essentials inserted
        /// mid-sentence, so the text names the platform the app runs on.
        /// </summary>
        public static string LoginSavePrompt { get { return "Login now to save your Highlights. You will then be able to access your Highlights from any of your "+ Xamarin.Essentials.DeviceInfo.Platform+" devices using this login.  If you prefer you can skip this step, and your Highlights will be only be available to view within SynoNo on this device"; } }
        public static string ProUpgradeMessage { get { return "Want to enable slow motion replay, remove adverts, and save videos to your camera roll? All for less than the cost of a coffee per month"; } }

        public static string ProUpgradeMessageNonSport { get { return "Want to share non-sport related videos and enable slow motion replay, remove adverts, and save videos to your camera roll? All for less than the cost of a coffee per month"; } }

    }
}
