/*
 * Checks two downloads. Downloading teams for one organisation replaces only that organisation's
 * rows, and its sports come from those rows. Downloading tags keeps the first id of a repeated
 * name and keeps the stored tags when offline. Teams come from the server the phone starts with,
 * while tags come from a local web app whose address is put into the shared HTTP wrapper.
 */
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SynoNo.Api.Client;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using Xamarin.Essentials;
using Xunit;

namespace SynoNo.Tests.Rules
{
    public class TeamAndTagManagerTests
    {
        [Fact]
        public async Task DownloadTeams_ReplacesOnlyThatOrganisationsTeams_AndSportsAreTheOrganisations()
        {
            await using var phone = await Phone.StartAsync();
            var store = ServiceLocator.Current.GetInstance<ITeamStore>();
            // The seed has a team for 101 that the download must remove and a team for 102 that
            // must survive.
            store.AddRange(new[] { new Team { OrganisationId = 101, TeamName = "Old" }, new Team { OrganisationId = 102, TeamName = "Kept", Sport = "Netball" } });
            var manager = ServiceLocator.Current.GetInstance<ITeamManager>();

            await manager.DownloadTeams(101);

            var teams = store.All();
            Assert.Equal(new[] { "Kept" }, teams.Where(x => x.OrganisationId == 102).Select(x => x.TeamName));
            // These are the three downloaded teams for 101, with nullable ids: one has no
            // ExternalTeamId and one has no TeamId.
            Assert.Equal(new[] { ("1st XV", (int?) 1001, (int?) null), ("U16 A", 1002, 55002), ("Social", null, 55003) },
                teams.Where(x => x.OrganisationId == 101).Select(x => (x.TeamName, x.TeamId, x.ExternalTeamId)));
            // The sports are only those of organisation 101's teams, so Netball from 102 is left
            // out.
            Assert.Equal(new[] { "Rugby", "Touch" }, manager.AllSports(101));
        }

        [Fact]
        public async Task DownloadTags_KeepsTheFirstIdOfADuplicateName_AndKeepsTheTagsWhenOffline()
        {
            await using var phone = await Phone.StartAsync();
            // The seeded portal has no duplicate names, so a small server gives a list that has.
            await using var tagServer = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            // The name Try comes with ids 7 and then 3, and the expected result keeps 7.
            tagServer.MapGet("/api/v1/synono/tags", () => Results.Json(new[] { new { Id = 7, Name = "Try" }, new { Id = 3, Name = "Try" }, new { Id = 5, Name = "Goal" } }));
            await tagServer.StartAsync();
            // Urls.First() is the bound address with the port chosen at start, and the trailing
            // slash lets the API path be joined onto it.
            ServiceLocator.Current.GetInstance<IHttpWrapper>().UpdateBaseUrl(tagServer.Urls.First() + "/");
            var manager = ServiceLocator.Current.GetInstance<ITagManager>();

            await manager.DownloadTags();
            Connectivity.SetNetworkAccess(NetworkAccess.None);
            // This download runs offline and must leave the tags from the first one in place.
            await manager.DownloadTags();

            // The tags are sorted by id for comparison: 5 Goal and 7 Try, with 3 dropped.
            Assert.Equal(new[] { (5, "Goal"), (7, "Try") }, manager.AllTags().Select(x => (x.Id, x.Name)).OrderBy(x => x.Id));
        }
    }
}
