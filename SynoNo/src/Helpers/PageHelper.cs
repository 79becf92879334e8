/*
 * Inspects and edits the navigation stack reached through the application's main page: it removes
 * the page beneath the top one and tests the type of the top page or of the page beneath it. Each
 * method works out an index from the stack count and bails out when that index would be negative,
 * so a stack with too few pages is left alone or reports false.
 */
using Xamarin.Forms;

namespace SynoNo.Helpers
{
    public static class PageHelper
    {
        public static void RemovePageUnderCurrent()
        {
            var currentPage = Application.Current.MainPage;
            // Count minus two addresses the page just below the top; a stack of three removes
            // index 1, while a single page gives -1 and nothing is removed.
            var indexOfPageUnderCurrent = currentPage.Navigation.NavigationStack.Count - 2;

            if (indexOfPageUnderCurrent < 0)
            {
                return;
            }

            var pageUnderCurrent = currentPage.Navigation.NavigationStack[indexOfPageUnderCurrent];
            currentPage.Navigation.RemovePage(pageUnderCurrent);
        }

        public static bool CurrentIsType<T>()
        {
            var currentPage = Application.Current.MainPage;
            // The top page is the last entry; an empty stack gives -1, and the method returns
            // false.
            var indexOfCurrentPage = currentPage.Navigation.NavigationStack.Count - 1;
            if (indexOfCurrentPage < 0)
            {
                return false;
            }

            return currentPage.Navigation.NavigationStack[indexOfCurrentPage] is T;
        }

        public static bool UnderCurrentIsType<T>()
        {
            var currentPage = Application.Current.MainPage;
            // Needs at least two pages; with fewer there is no page beneath, so the answer is
            // false.
            var indexOfPageUnderCurrent = currentPage.Navigation.NavigationStack.Count - 2;
            if (indexOfPageUnderCurrent < 0)
            {
                return false;
            }

            var pageUnderCurrent = currentPage.Navigation.NavigationStack[indexOfPageUnderCurrent];
            return pageUnderCurrent is T;
        }
    }
}
