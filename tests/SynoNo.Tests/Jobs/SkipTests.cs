/*
 * Skipping the find-organisation step stores a single organisation with id 0, named Not sport
 * related, and then opens the highlights page.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Data.Stores;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels.Organisation;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class SkipTests
    {
        [Fact]
        public async Task SkipThisStep_StoresNotSportRelated_AndOpensHighlights()
        {
            await using var phone = await Phone.StartAsync();
            var find = await phone.WaitForPage<FindOrganisation>();

            ((FindOrganisationViewModel) find.BindingContext).SkipCommand.Execute(null);

            await phone.WaitForPage<OrganisationHighlights>();
            // Single also proves that skipping stored exactly one organisation row.
            var stored = ServiceLocator.Current.GetInstance<IOrganisationStore>().All().Single();
            Assert.Equal((0, "Not sport related"), (stored.Id, stored.Name));
        }
    }
}
