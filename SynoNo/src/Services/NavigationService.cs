/*
 * Runs page navigation against whatever page is visible at the moment. The app root may be a
 * MasterDetailPage whose Detail wraps a NavigationPage, a plain NavigationPage, or a single page.
 * _currentPage is worked out again on every access, so each push, pop and stack query acts on the
 * innermost navigation stack at the time of the call. Changes to the root page and the drawer are
 * posted to the main thread, so they may take effect after the method returns.
 */
using System;
using System.Threading.Tasks;
using SynoNo.Pages.Organisation;
using Xamarin.Forms;

namespace SynoNo.Services
{
    public class NavigationService : INavigationService
    {
        Page _currentPage
        {
            get
            {
                // With a master-detail root, the detail's top page is used; with a NavigationPage
                // root, its current page; otherwise the root page itself.
                if (Application.Current.MainPage is MasterDetailPage md)
                {
                    if (md.Detail is NavigationPage np)
                        return np.CurrentPage;
                    else
                        return md.Detail;
                }
                else
                {

                    if (Application.Current.MainPage is NavigationPage np)
                        return np.CurrentPage;
                    else
                        return Application.Current.MainPage;
                }
            }
        }

        INavigation Navigation => _currentPage.Navigation;


        public void SetHasNavigationBar(bool value)
        {
            NavigationPage.SetHasNavigationBar(_currentPage, value);
        }

        public bool CurrentIsType<T>()
        {
            // With an empty stack, idx is -1 and the check returns false.
            var idx = Navigation.NavigationStack.Count - 1;
            if (idx < 0)
                return false;

            return Navigation.NavigationStack[idx] is T;
        }

        public Task PopToRootAsync()
        {
            return Navigation.PopToRootAsync();
        }

        public async Task PopAsync(bool  animated = true)
        {
            // Any exception from the pop is caught here, so callers never see a failed pop.
            try
            {
                await Navigation.PopAsync(animated);
            }
            catch (Exception)
            {
                
            }
        }

        public Task PopModalAsync(bool animated = true)
        {
            return Navigation.PopModalAsync(animated);
        }

        public async Task PushAsync(Page page, bool isPresented = false, bool animated = true)
        {
            var mainPage = Application.Current.MainPage;
            if (mainPage is MasterDetailPage md)
            {
                // The drawer state is set on the main thread without waiting, so it may change
                // after the push has started.
                Device.BeginInvokeOnMainThread(() => md.IsPresented = isPresented);
            }

            await Navigation.PushAsync(page, animated);
        }

        public Task PushModalAsync(Page page)
        {
            return Navigation.PushModalAsync(page);
        }

        public void RemovePageUnderCurrent()
        {
            // For a stack [A, B, C], idx is 1 and B is removed; with one page or none, nothing
            // happens.
            var idx = Navigation.NavigationStack.Count - 2;
            if (idx < 0)
                return;
            var page = Navigation.NavigationStack[idx];
            Navigation.RemovePage(page);
        }

        public void SetMainPage(Page page)
        {
            // MainPage is replaced on the main thread, so the swap happens after this method
            // returns.
            Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage = page; });
        }

        public void SetMasterDetail(Page page, bool isPresented = false)
        {
            var mainPage = Application.Current.MainPage;
            // An existing master-detail root is reused and only its Detail is replaced; otherwise
            // a new one is built with MainDrawer as the master.
            if (mainPage is MasterDetailPage md)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    md.Detail = new NavigationPage(page);
                    md.IsPresented = isPresented;
                });
            }
            else
            {
                var masterDetail = new MasterDetailPage
                {
                    Title = "",
                    Detail = new NavigationPage(page),
                    Master = new MainDrawer(),
                    IsPresented = isPresented
                };
                Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = masterDetail);
            }
        }

        public bool UnderCurrentIsType<T>()
        {
            // Checks the page just below the top, so the stack needs at least two pages to return
            // true.
            var idx = Navigation.NavigationStack.Count - 2;
            if (idx < 0)
                return false;

            return Navigation.NavigationStack[idx] is T;
        }
    }
}
