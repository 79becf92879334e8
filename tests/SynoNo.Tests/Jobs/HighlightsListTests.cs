/*
 * Checks the highlights list as it appears. It warns about the rotation lock and records the
 * warning. It deletes temporary videos and highlight videos that no row refers to, and lists
 * highlights newest first, padded to ten entries. The filter matches tags regardless of case, and
 * clearing it restores the list. A tile tap opens a page chosen by the highlight's mode.
 * PhoneParts writes the files the cleanup keeps or removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using DLToolkit.Forms.Controls;
using SynoNo.Controls;
using SynoNo.Core.Enums;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Pages.ManageHighlight;
using SynoNo.Pages.Organisation;
using SynoNo.ViewModels.Organisation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace SynoNo.Tests.Jobs
{
    public class HighlightsListTests
    {
        [Fact]
        public async Task Highlights_NewestFirstPadded_Filter_TapsByMode_CleansAndWarnsOnAppearing()
        {
            await using var phone = await Phone.StartAsync(beforeLaunch: _ =>
            {
                PhoneParts.Put("HighlightVideo/kept.mp4", "HighlightVideo/orphan.mp4", "TempVideo/old.mp4");
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" });
                Phone.Store(
                    new Highlight { Name = "Try at the posts", Mode = HighlightType.Kept, AppRelativeVideoPath = "HighlightVideo/kept.mp4" },
                    new Highlight { Name = "Highlight 2", Mode = HighlightType.UserActionRequired, TagsCsv = "Tackle" });
            });
            var page = await phone.WaitForPage<OrganisationHighlights>();
            var vm = (OrganisationHighlightsViewModel) page.BindingContext;

            // Once the warning has been shown, NeverWarnRotationLock is stored.
            await Phone.WaitUntil(() => phone.Dialogs.Any(d => d.StartsWith("Important:")));
            await Phone.WaitUntil(() => ServiceLocator.Current.GetInstance<ISettingsStore>().NeverWarnRotationLock);
            // No row refers to orphan.mp4, so it is deleted. kept.mp4 stays because a row points
            // at it.
            await Phone.WaitUntil(() => !File.Exists(Phone.Documents + "/HighlightVideo/orphan.mp4"));
            Assert.False(File.Exists(Phone.Documents + "/TempVideo/old.mp4"));
            Assert.True(File.Exists(Phone.Documents + "/HighlightVideo/kept.mp4"));
            await Phone.WaitUntil(() => ServiceLocator.Current.GetInstance<ITagStore>().All().Any());
            // Highlight 2 was stored last, so it comes first. The third entry is padding with no
            // name, and there are ten entries in all.
            Assert.Equal(new[] { "Highlight 2", "Try at the posts", null }, vm.Highlights.Take(3).Select(h => h.Name));
            Assert.Equal(10, vm.Highlights.Count);

            vm.ToggleSearchCommand.Execute(null);
            Assert.True(vm.IsSearchVisible);
            var filter = Phone.Find<BetterEntry>(Phone.Find<FlowListView>(page).Single().HeaderElement).Single();
            // Highlight 2 matches through its "Tackle" tag despite the lower case, and padding
            // still follows it.
            filter.Text = "tackle";
            Assert.Equal(new[] { "Highlight 2", null }, vm.Highlights.Take(2).Select(h => h.Name));
            vm.ClearSearchCommand.Execute(null);
            Assert.Equal((false, ""), (vm.IsSearchVisible, filter.Text));
            Assert.Equal("Try at the posts", vm.Highlights[1].Name);

            // Index 5 is padding, so tapping it opens nothing, as the stack count below shows.
            // Index 1 is the kept highlight, which opens ManageAndShare.
            TapTile(page, vm.Highlights[5]);
            TapTile(page, vm.Highlights[1]);
            await phone.WaitForPage<ManageAndShare>();
            Assert.Equal(2, page.Navigation.NavigationStack.Count);
        }

        /// <summary>Taps the highlight's tile as FlowListView raises it: the tile's tap gesture.</summary>
        private static void TapTile(Page page, Highlight highlight)
        {
            var rows = ((ITemplatedItemsView<Cell>) Phone.Find<FlowListView>(page).Single()).TemplatedItems.OfType<ViewCell>();
            // Matches the tile bound to this exact highlight object, then runs its tap gesture's
            // command.
            var tile = rows.SelectMany(c => ((Grid) c.View).Children).Single(t => t.BindingContext == highlight);
            ((TapGestureRecognizer) tile.GestureRecognizers.Single()).Command.Execute(null);
        }
    }

    /// <summary>
    /// Files the phone holds in the app's personal folder.
    /// </summary>
    internal static class PhoneParts
    {
        public static void Put(params string[] appRelativePaths)
        {
            foreach (var path in appRelativePaths.Select(p => Path.Combine(Phone.Documents, p)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The content is one character, because only the files' existence matters to these
                // tests.
                File.WriteAllText(path, "v");
            }
        }
    }
}
