/*
 * Types into the find page's suggestion box and checks that the server's matches are listed.
 * Choosing one stores it as the only organisation and opens the highlights page.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using dotMorten.Xamarin.Forms;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels.Organisation;
using Xamarin.Forms;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class FindOrganisationTests
    {
        [Fact]
        public async Task Typing_ListsServerMatches_ChoosingOneStoresItAndOpensHighlights()
        {
            await using var phone = await Phone.StartAsync();
            var find = await phone.WaitForPage<FindOrganisation>();
            var box = Phone.Find<AutoSuggestBox>(find).Single();

            Phone.Find<Entry>(box).Single().Text = "hill";
            var vm = (FindOrganisationViewModel) find.BindingContext;
            await Phone.WaitUntil(() => vm.Suggestions != null);
            // Both suggestions contain "hill", and they keep the order the server gave.
            Assert.Equal(new[] { "Hillcrest High School", "Hillside Hockey Club" }, vm.Suggestions.Select(s => s.Name));

            // Setting the inner list's SelectedItem is how the box reports a choice.
            Phone.Find<ListView>(box).Single().SelectedItem = vm.Suggestions.First(s => s.Id == 102);

            await phone.WaitForPage<OrganisationHighlights>();
            var stored = ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Single();
            Assert.Equal((102, "Hillcrest High School"), (stored.Id, stored.Name));
        }
    }
}
