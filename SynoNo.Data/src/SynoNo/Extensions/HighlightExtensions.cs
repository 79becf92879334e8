/*
 * Resolves where a highlight's video and thumbnail live and returns them as a pair of FileLocation
 * values. For each one, a local app-relative path wins and is resolved through the video
 * processor. Otherwise the cloud URL fills both path fields. With neither, an empty FileLocation
 * comes back. This is the reverse of Highlight.VideoUrl and ThumbImage, which prefer the cloud
 * URL.
 */
using SynoNo.Core.Enums;
using SynoNo.Core.Extensions;
using SynoNo.Core.Models.Files;
using SynoNo.Data.Abstractions;
using SynoNo.Data.PersistenceModels;
using Xamarin.Forms;

namespace SynoNo.Extensions
{
    public static class HighlightExtensions
    {
        public static (FileLocation Video, FileLocation Thumb) FileLocations(this Highlight highlight)
        {
            // Fetched as the global instance, so every call shares one processor.
            var videoProcessor = DependencyService.Get<IVideoProcessor>(DependencyFetchTarget.GlobalInstance);

            var videoLocation = new FileLocation();
            if (!highlight.AppRelativeVideoPath.IsNullOrWhiteSpace())
            {
                videoLocation = videoProcessor.GetFileLocation(highlight.AppRelativeVideoPath);
            }
            else if (!highlight.CloudUrl.IsNullOrWhiteSpace())
            {
                // A cloud URL has no separate local path, so the same URL goes into both fields.
                videoLocation = new FileLocation
                {
                    AppRelativeFilePath = highlight.CloudUrl,
                    FullFilePath = highlight.CloudUrl
                };
            }

            FileLocation thumbLocation = new FileLocation();
            if (!highlight.AppRelativeThumbImagePath.IsNullOrWhiteSpace())
            {
                thumbLocation = videoProcessor.GetFileLocation(highlight.AppRelativeThumbImagePath);
            }
            else if (!highlight.CloudThumbUrl.IsNullOrWhiteSpace())
            {
                thumbLocation = new FileLocation
                {
                    AppRelativeFilePath = highlight.CloudThumbUrl,
                    FullFilePath = highlight.CloudThumbUrl
                };
            }

            return (videoLocation, thumbLocation);
        }
    }
}
