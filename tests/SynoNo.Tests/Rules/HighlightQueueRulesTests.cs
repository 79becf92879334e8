/*
 * Follows queued clips through IHighlightManager. Queueing creates a highlight row, processing
 * trims the clip into a HighlightVideo file with a thumbnail, and CleanUp prunes leftover files.
 * Clips are one-line files under TempVideo that state a duration, and the results are measured
 * through Android's MediaMetadataRetriever. The first test runs one long clip, then a batch of two
 * short clips and one unreadable clip. The second checks which files CleanUp keeps, first while a
 * queue row still points at a recording and again after the queue is emptied.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Media;
using CommonServiceLocator;
using SynoNo.Data.Managers;
using SynoNo.Data.PersistenceModels;
using SynoNo.Data.Stores;
using SynoNo.Tests.Jobs;
using Xunit;

namespace SynoNo.Tests.Rules
{
    /// <summary>
    /// How a queued clip becomes a highlight, and what the clean-up keeps.
    /// </summary>
    public class HighlightQueueRulesTests
    {

        /// <summary>A recording of the given length, as the stand-in camera leaves it.</summary>
        private static string Clip(string name, int ms)
        {
            // Directory.CreateDirectory returns the existing folder if there is one, so every call
            // yields the TempVideo path.
            var path = Path.Combine(Directory.CreateDirectory(Phone.Documents + "/TempVideo").FullName, name);
            // For example, ms 20000 writes a line with duration=20000 and rotation=0.
            File.WriteAllText(path, "standin-video duration=" + ms + " rotation=0\n");
            return path;
        }

        /// <summary>
        /// Returns the duration as metadata text, such as "15000", so the asserts compare strings.
        /// </summary>
        private static string Length(Highlight highlight)
        {
            var retriever = new MediaMetadataRetriever();
            // AppRelativeVideoPath is relative to the documents folder.
            retriever.SetDataSource(Path.Combine(Phone.Documents, highlight.AppRelativeVideoPath));
            return retriever.ExtractMetadata(MetadataKey.Duration);
        }

        [Fact]
        public async Task Queue_FirstTakesTheLastOrganisation_KeepsTheLast15Seconds_ShortClipsWhole_DropsAFailedTrim()
        {
            await using var phone = await Phone.StartAsync(permissionsDone: false, beforeLaunch: _ =>
            {
                // Two organisations are stored so the test can show which one a new highlight
                // takes.
                Phone.Store(new Organisation { Id = 101, Name = "Harbour City Rugby Club" }, new Organisation { Id = 102, Name = "Northside Netball" });
            });
            var manager = ServiceLocator.Current.GetInstance<IHighlightManager>();

            var longClip = Clip("long.mp4", 20000);
            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = longClip, RequestedHighlightLength = 15 });
            var queued = manager.GetHighlight(1);
            // Queueing alone creates highlight 1, named after its id, given organisation 102 (the
            // later of the two stored), and marked processing before any trim.
            Assert.Equal(("Highlight 1", 102, "Northside Netball", true), (queued.Name, queued.OrganisationId, queued.Organisation, queued.IsProcessing));

            var made = (await manager.ProcessVideoQueueAsync()).Highlights.Single();
            // The clip of 20000 ms, with 15 seconds requested, comes out at 15000 ms, and the
            // highlight stops processing.
            Assert.Equal(("15000", false), (Length(made), manager.GetHighlight(1).IsProcessing));
            Assert.True(File.Exists(Path.Combine(Phone.Documents, made.AppRelativeThumbImagePath)));
            // The source recording is deleted once its highlight is made.
            Assert.False(File.Exists(longClip));
            Assert.Empty(manager.GetQueue());

            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = Clip("short.mp4", 4000), RequestedHighlightLength = 15 });
            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = Clip("shorter.mp4", 2000), RequestedHighlightLength = 15 });
            var broken = Clip("broken.mp4", 0);
            // The file is rewritten with text that states no duration, so its trim fails.
            File.WriteAllText(broken, "not a video");
            manager.AddToQueue(new HighlightQueue { HighlightClipLastSection = broken, RequestedHighlightLength = 15 });
            var batch = (await manager.ProcessVideoQueueAsync()).Highlights;
            // Clips shorter than the 15 seconds requested stay whole, at 4000 and 2000 ms.
            Assert.Equal(new[] { "4000", "2000" }, batch.Select(Length)); // each in its own file, made within the same second
            // Id 4 is the third item of this batch, the unreadable clip, and its row is removed
            // after the failed trim.
            Assert.Null(manager.GetHighlight(4));
            // Three mp4 files remain: the first highlight and the two short ones, so the two made
            // in the same second did not overwrite each other.
            Assert.Equal(3, Directory.GetFiles(Phone.Documents + "/HighlightVideo", "*.mp4").Length);
        }

        [Fact]
        public async Task CleanUp_KeepsTempWhileQueued_DeletesOnlyUnnamedVideos()
        {
            await using var phone = await Phone.StartAsync(permissionsDone: false, beforeLaunch: _ =>
            {
                // Highlight 1 owns named.mp4, and highlight 2 has no video and is still
                // processing.
                Phone.Store(new Highlight { AppRelativeVideoPath = "HighlightVideo/named.mp4" }, new Highlight { IsProcessing = true });
            });
            // No row names orphan.mp4, nor named.jpg as a thumbnail, so the result shows that only
            // videos are pruned.
            PhoneParts.Put("HighlightVideo/named.mp4", "HighlightVideo/orphan.mp4", "HighlightVideo/named.jpg");
            var temp = Clip("recording.mp4", 1000);
            var queue = ServiceLocator.Current.GetInstance<IHighlightQueueStore>();
            // The queue row ties the temp recording to the processing highlight 2.
            queue.Add(new HighlightQueue { HighlightId = 2, HighlightClipLastSection = temp });
            var manager = ServiceLocator.Current.GetInstance<IHighlightManager>();

            // CleanUp removes orphan.mp4 but keeps the recording because a queue row still refers
            // to it.
            manager.CleanUp();
            var kept = Directory.GetFiles(Phone.Documents + "/HighlightVideo").Select(Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[] { "named.jpg", "named.mp4" }, kept);
            Assert.True(File.Exists(temp));

            queue.DeleteAll();
            // With the queue empty, the same call now deletes the temp recording.
            manager.CleanUp();
            Assert.False(File.Exists(temp));
        }
    }
}
