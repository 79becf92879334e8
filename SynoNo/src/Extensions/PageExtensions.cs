/*
 * Extension methods that forward navigation-bar settings on a page to the static NavigationPage
 * attached properties.
 */
using Xamarin.Forms;

namespace SynoNo.Extensions
{
    public static class PageExtensions
    {
        public static void SetBackButtonTitle(this Page page, string value = "")
        {
            NavigationPage.SetBackButtonTitle(page, "");
        }



        /// <summary>
        /// Passing false hides the bar while the page is shown inside a NavigationPage.
        /// </summary>
        public static void SetHasNavigationBar(this Page page, bool showNavigation)
        {
            NavigationPage.SetHasNavigationBar(page, showNavigation);
        }

    }
}
