/*
 * Checks that declining the delete confirmation in the main drawer keeps the organisation, both in
 * the drawer's list and in the organisation store. The answer hook set before launch answers false
 * only to the alert titled Confirm Delete and true to every other dialog.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SynoNo.Tests.Rules
{
    public class MainDrawerTests
    {
        [Fact]
        public async Task DeleteCancelled_KeepsTheOrganisation()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: p =>
            {
                Phone.Store(new Organisation { Id = 101, Name = "Riverside Rugby Club" });
                p.Answer = d => !(d is AlertArguments a && a.Title == "Confirm Delete");
            });
            await phone.WaitForPage<OrganisationHighlights>();
            // The drawer's view model is the binding context of the master page of the
            // MasterDetailPage root.
            var drawer = (MainDrawerViewModel) ((MasterDetailPage) Application.Current.MainPage).Master.BindingContext;

            drawer.DeleteOrganisationCommand.Execute(drawer.Organisations.Single());

            await Phone.WaitUntil(() => phone.Dialogs.Any(d => d.StartsWith("Confirm Delete")));
            // A short pause gives any delete that follows the answer time to take effect before
            // the asserts.
            await Task.Delay(200);
            Assert.Equal(101, drawer.Organisations.Single().Id);
            Assert.Equal(101, ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Single().Id);
        }
    }
}
