/*
 * Drives the organisation highlights view model over three stored highlights. One is kept and has
 * tags, an organisation and a team. One needs action but is still processing, and one needs action
 * and has a video file. The filter is applied through FilterHighlights directly, then taps on the
 * two needs-action tiles show which one opens editing. The last test checks IsUploadInProgress
 * against UploadStartedOnUtc alone.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Organisation;
using SynoNo.Tests.Jobs;
using SynoNo.ViewModels.Organisation;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// What the highlights list keeps when filtered, what a tap on each kind of tile does, and when an
    /// upload counts as running.
    /// </summary>
    public class HighlightsRulesTests
    {
        [Fact]
        public async Task Filter_MatchesNameTagsOrganisationOrTeam_BlankRestoresAll_TapsFollowTheMode()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                PhoneParts.Put("HighlightVideo/kick.mp4");
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                Phone.Store(
                    new Highlight { Name = "Scrum", TagsCsv = "Tackle,Try", Organisation = "Harbour City", TeamName = "Under 12s", Mode = HighlightType.Kept },
                    new Highlight { Name = "Lineout", Mode = HighlightType.UserActionRequired, IsProcessing = true },
                    new Highlight { Name = "Kick", Mode = HighlightType.UserActionRequired, AppRelativeVideoPath = "HighlightVideo/kick.mp4" });
            });
            var page = await phone.WaitForPage<OrganisationHighlights>();
            var vm = (OrganisationHighlightsViewModel) page.BindingContext;
            // The list loads asynchronously, so the test waits for Kick before filtering.
            await Phone.WaitUntil(() => vm.Highlights?.Any(h => h.Name == "Kick") == true);

            // Every result holds 10 tiles, and only the entries that are not Dummy are matches, so
            // the helper returns just their names.
            string[] Shown(string filter)
            {
                vm.FilterHighlights(filter);
                Assert.Equal(10, vm.Highlights.Count);
                return vm.Highlights.Where(h => h.Mode != HighlightType.Dummy).Select(h => h.Name).ToArray();
            }

            // Matching ignores case.
            Assert.Equal(new[] { "Scrum" }, Shown("SCRUM"));
            // "try" matches Scrum through its Try tag.
            Assert.Equal(new[] { "Scrum" }, Shown("try"));
            // "harbour" matches the organisation text, and "12S" below matches the team name
            // "Under 12s".
            Assert.Equal(new[] { "Scrum" }, Shown("harbour"));
            Assert.Equal(new[] { "Scrum" }, Shown("12S"));
            // "k" matches Kick by name and Scrum through its tag Tackle, while Lineout has no k
            // anywhere.
            Assert.Equal(new[] { "Kick", "Scrum" }, Shown("k"));
            // A filter of only whitespace brings back all three.
            Assert.Equal(new[] { "Kick", "Lineout", "Scrum" }, Shown(" "));

            await vm.EditAndSharePageAsync(vm.Highlights.Single(h => h.Name == "Lineout"));
            // Tapping a highlight that is still processing leaves the same page shown.
            Assert.Same(page, phone.Shown);
            // A needs-action highlight that has a video opens EditHighlight.
            await vm.EditAndSharePageAsync(vm.Highlights.Single(h => h.Name == "Kick"));
            await phone.WaitForPage<EditHighlight>();
        }

        [Fact]
        public void IsUploadInProgress_OnlyWithinTwoMinutesOfTheStart()
        {
            // With no start time the upload is not running; 100 seconds after the start it is, and
            // 130 seconds after it has stopped counting.
            Assert.False(new Highlight().IsUploadInProgress());
            Assert.True(new Highlight { UploadStartedOnUtc = DateTime.UtcNow.AddSeconds(-100) }.IsUploadInProgress());
            Assert.False(new Highlight { UploadStartedOnUtc = DateTime.UtcNow.AddSeconds(-130) }.IsUploadInProgress());
        }
    }
}
