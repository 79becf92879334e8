/*
 * Exercises IHighlightManager's queue processing and deletion against files in the documents
 * folder and rows in the stores from the service locator. The first test makes every trim fail by
 * putting a plain file where the HighlightVideo folder belongs. It processes once to see which
 * queued items survive the failure, then removes that file and processes again. The second test
 * checks two cases: a delete whose server call fails changes nothing locally, and once the
 * highlight carries an id the server knows, delete removes the row, its queue entry, both files
 * and the server's history entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using SynoNo.Api.Client;
using SynoNo.Api.Request;
using SynoNo.Core.Enums;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// The queue and delete rules of HighlightManager over SynoNo.Droid's VideoProcessor (a stand-in video is a one-line file).
    /// </summary>
    public class HighlightManagerTests
    {
        /// <summary>
        /// A shorthand for the service locator lookup; both tests call it only after
        /// Phone.StartAsync.
        /// </summary>
        private static T Get<T>() => ServiceLocator.Current.GetInstance<T>();

        [Fact]
        public async Task QueueException_KeepsTheItemWhileItsClipExists_DropsBothRowsOnceTheClipIsGone()
        {
            await using var phone = await Phone.StartAsync();
            var manager = Get<IHighlightManager>();
            var clip = Path.Combine(Phone.Documents, "clip.mp4");
            // The clip is a one-line file stating a duration of 20000 ms and a rotation of 90.
            File.WriteAllText(clip, "standin-video duration=20000 rotation=90\n");
            // A file where the highlight folder belongs makes the trim throw.
            File.WriteAllText(Path.Combine(Phone.Documents, "HighlightVideo"), "");
            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = clip, RequestedHighlightLength = 15 });
            // This second item points at a file that is never written.
            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = Path.Combine(Phone.Documents, "gone.mp4"), RequestedHighlightLength = 15 });
            // This is the highlight that the asserts below expect to outlive the failing run; its
            // clip is the one that exists.
            var first = manager.GetHighlights().Last();

            // The trim fails for both items. The item with an existing clip keeps its queue row
            // and highlight, still processing, while the item with a missing clip loses both.
            await manager.ProcessVideoQueueAsync();

            Assert.Equal(new[] { first.Id }, manager.GetQueue().Select(x => x.HighlightId));
            Assert.Equal(new[] { first.Id }, manager.GetHighlights().Select(x => x.Id));
            Assert.True(manager.GetHighlight(first.Id).IsProcessing);

            File.Delete(Path.Combine(Phone.Documents, "HighlightVideo"));
            // Without the blocking file, the retry trims the kept clip.
            var done = await manager.ProcessVideoQueueAsync();

            // Success returns that one highlight, empties the queue, deletes the source clip and
            // clears IsProcessing.
            Assert.Equal(first.Id, Assert.Single(done.Highlights).Id);
            Assert.Empty(manager.GetQueue());
            Assert.False(File.Exists(clip));
            Assert.False(manager.GetHighlight(first.Id).IsProcessing);
        }

        [Fact]
        public async Task Delete_ReturnsFalseAndKeepsEverything_WhenTheServerDeleteFails()
        {
            await using var phone = await Phone.StartAsync();
            // The folder is created first so that both files sit where the highlight's relative
            // paths point.
            Directory.CreateDirectory(Path.Combine(Phone.Documents, "HighlightVideo"));
            var video = Path.Combine(Phone.Documents, "HighlightVideo", "v.mp4");
            var thumb = Path.Combine(Phone.Documents, "HighlightVideo", "v.jpg");
            File.WriteAllText(video, "video");
            File.WriteAllText(thumb, "thumb");
            // The first delete below is expected to fail at the server with CloudId 999.
            var highlight = new Highlight { Name = "Clip", Mode = HighlightType.Kept, CloudId = 999, AppRelativeVideoPath = "HighlightVideo/v.mp4", AppRelativeThumbImagePath = "HighlightVideo/v.jpg" };
            Get<IHighlightStore>().Add(highlight);
            // A queue row is linked to the highlight to show that a failed delete leaves it and a
            // successful one removes it.
            Get<IHighlightQueueStore>().Add(new HighlightQueue { HighlightId = highlight.Id });
            var manager = Get<IHighlightManager>();

            Assert.False(await manager.DeleteHighlightAsync(highlight.Id));
            Assert.NotNull(manager.GetHighlight(highlight.Id));
            Assert.Single(manager.GetQueue());
            Assert.True(File.Exists(video) && File.Exists(thumb));

            var api = Get<ISportyApi>();
            // Creating a real cloud highlight gives an id that the server can delete; a single
            // byte of video data is enough for the request.
            highlight.CloudId = (await api.Highlights.NewCloudHighlight(new NewHighlightRequest { Name = "Clip", OrganisationId = 101, VideoData = new byte[] { 1 } })).HighlightId;
            // The new CloudId is saved to the store, which is where the manager reads the
            // highlight from.
            Get<IHighlightStore>().Update(highlight);

            Assert.True(await manager.DeleteHighlightAsync(highlight.Id));
            Assert.Null(manager.GetHighlight(highlight.Id));
            Assert.Empty(manager.GetQueue());
            Assert.False(File.Exists(video) || File.Exists(thumb));
            // An empty server history shows that the delete reached the server as well as the
            // device.
            Assert.Empty(await api.Highlights.History());
        }
    }
}
