/*
 * Follows the drawer's organisation list. The stored row with id 0 is not listed. Deleting asks
 * for confirmation and then removes the row. Adding goes through the find page, after which the
 * new organisation shows in the drawer and in the store.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using dotMorten.Xamarin.Forms;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels;
using SynoNo.ViewModels.Organisation;
using Xamarin.Forms;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class DrawerTests
    {
        [Fact]
        public async Task Drawer_ListsRealOrganisations_DeletesAfterConfirming_AddsThroughFind()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ => Phone.Store(
                new Organisation { Id = 0, Name = "Not sport related" },
                new Organisation { Id = 101, Name = "Riverside Rugby Club" },
                new Organisation { Id = 102, Name = "Hillcrest High School" }));
            await phone.WaitForPage<OrganisationHighlights>();
            // The drawer's view model is the binding context of the master of the main page.
            var drawer = (MainDrawerViewModel) ((MasterDetailPage) Application.Current.MainPage).Master.BindingContext;
            Assert.Equal(new[] { 101, 102 }, drawer.Organisations.Select(o => o.Id));

            // The removal completes only after the confirm dialog recorded below, so the test
            // waits for the list to shrink.
            drawer.DeleteOrganisationCommand.Execute(drawer.Organisations.First(o => o.Id == 101));
            await Phone.WaitUntil(() => drawer.Organisations.Count == 1);
            Assert.Contains("Confirm Delete: Are you sure you would like to delete Riverside Rugby Club?", phone.Dialogs);

            drawer.AddOrganisationCommand.Execute(null);
            var find = await phone.WaitForPage<FindOrganisation>();
            var box = Phone.Find<AutoSuggestBox>(find).Single();
            Phone.Find<Entry>(box).Single().Text = "St Mary";
            var vm = (FindOrganisationViewModel) find.BindingContext;
            // Waits for exactly one server match for "St Mary" before selecting it.
            await Phone.WaitUntil(() => vm.Suggestions?.Count == 1);
            Phone.Find<ListView>(box).Single().SelectedItem = vm.Suggestions[0];

            await Phone.WaitUntil(() => drawer.Organisations.Count == 2);
            Assert.Equal(new[] { 102, 104 }, drawer.Organisations.Select(o => o.Id));
            // The store still holds id 0, even though the drawer never lists it.
            Assert.Equal(new[] { 0, 102, 104 },
                ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Select(o => o.Id).OrderBy(i => i));
        }
    }
}
