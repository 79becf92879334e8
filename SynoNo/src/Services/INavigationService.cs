/*
 * Navigation abstraction over Xamarin.Forms pages that pushes and pops normal and modal pages,
 * replaces the main or master-detail page, removes the page beneath the current one, and tests the
 * type of the current page or the one below it.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SynoNo.Services
{
    public interface INavigationService
    {
        Task PopAsync(bool animated = true);

        Task PopModalAsync(bool animated = true);

        Task PushAsync(Page page, bool isPresented = false, bool animated = true);

        Task PushModalAsync(Page page);

        void RemovePageUnderCurrent();
 
        void SetMainPage(Page page);

        void SetMasterDetail(Page page, bool isPresented = false);

        bool UnderCurrentIsType<T>();

        void SetHasNavigationBar(bool value);

        bool CurrentIsType<T>();

        Task PopToRootAsync();
    }
}
