/*
 * Copies a time range of a video into a new MP4 without re-encoding. MediaExtractor reads the
 * compressed audio and video samples, and MediaMuxer writes them straight into a new highlight
 * file. First every audio and video track is registered with the muxer and the largest sample size
 * is found to size the read buffer. The rotation metadata is copied to the muxer. The extractor
 * then seeks to the start, and samples are copied until the input ends or a sample passes the end
 * time. On success the input can be deleted; a malformed source gives null.
 */
using Android.Media;
using Java.Nio;
using System;
using System.Collections.Generic;
using SynoNo.Core.Models.Files;

namespace SynoNo.Droid.Utils
{
    public class VideoTrimmer
    {
        public FileLocation Trim(
              long startMs
            , long endMs
            , string inputPath
            , bool delete
        )
        {
            var extractor = new MediaExtractor();
            extractor.SetDataSource(inputPath);

            var trackCount = extractor.TrackCount;

            var output = AndroidVideo.GetNewVideoHighlightFile();
            var muxer = new MediaMuxer(output.FullFilePath, MuxerOutputType.Mpeg4);

            // Maps each source track index to the index the muxer assigned. Tracks that are
            // neither audio nor video are never selected, so the extractor only yields samples
            // from mapped tracks.
            var indexMap = new Dictionary<int, int>(trackCount);
            var bufferSize = -1;

            for (var i = 0; i < trackCount; i++)
            {
                var format = extractor.GetTrackFormat(i);
                var mime = format.GetString(MediaFormat.KeyMime);
                var selectCurrentTrack = false;
                if (mime.StartsWith("audio/"))
                {
                    selectCurrentTrack = true;
                }
                else if (mime.StartsWith("video/"))
                {
                    selectCurrentTrack = true;
                }

                if (selectCurrentTrack)
                {
                    extractor.SelectTrack(i);
                    var dstIndex = muxer.AddTrack(format);
                    indexMap.Add(i, dstIndex);
                    if (format.ContainsKey(MediaFormat.KeyMaxInputSize))
                    {
                        int newSize = format.GetInteger(MediaFormat.KeyMaxInputSize);
                        // Keeps the largest max-input-size among the selected tracks, so one
                        // buffer can hold a sample from any of them.
                        bufferSize = newSize > bufferSize ? newSize : bufferSize;
                    }
                }
            }
            if (bufferSize < 0)
            {
                // This is used when no track reports a size: 1 × 1024 × 1024 = 1048576 bytes.
                bufferSize = DEFAULT_BUFFER_SIZE;
            }


            var retriever = new MediaMetadataRetriever();
            retriever.SetDataSource(inputPath);
            string degreesString = retriever.ExtractMetadata(MetadataKey.VideoRotation);
            if (degreesString != null)
            {
                int degrees = int.Parse(degreesString);
                if (degrees >= 0)
                {
                    // Without this hint, a portrait recording would play back sideways, because
                    // samples are copied without re-encoding.
                    muxer.SetOrientationHint(degrees);
                }
            }
            retriever.Release();

            if (startMs > 0)
            {
                // Extractor times are in microseconds, so 15000 ms becomes 15000000. Seeking to
                // the closest sync frame means the clip may start slightly away from startMs, so
                // that it begins on a decodable keyframe.
                extractor.SeekTo(startMs * 1000, MediaExtractorSeekTo.ClosestSync);
            }
            var offset = 0;
            var trackIndex = -1;

            var dstBuf = ByteBuffer.Allocate(bufferSize);
            var bufferInfo = new MediaCodec.BufferInfo();
            try
            {
                muxer.Start();
                while (true)
                {
                    // The offset stays 0, so each sample is read into the start of the same buffer
                    // and written out before the next read overwrites it.
                    bufferInfo.Offset = offset;
                    bufferInfo.Size = extractor.ReadSampleData(dstBuf, offset);


                    if (bufferInfo.Size < 0)
                    {
                        bufferInfo.Size = 0;
                        break;
                    }

                    bufferInfo.PresentationTimeUs = extractor.SampleTime;
                    // An endMs of 0 or less means no end limit. Otherwise, for example, endMs
                    // 45000 stops at the first sample later than 45000000 µs.
                    if (endMs > 0 && bufferInfo.PresentationTimeUs > (endMs * 1000))
                    {
                        Console.WriteLine("The current sample is over the trim end time.");
                        break;
                    }

                    bufferInfo.Flags = ConvertMediaExtractorSampleFlagsToMediaCodecBufferFlags(extractor.SampleFlags);

                    trackIndex = extractor.SampleTrackIndex; 

                    // Each sample is written to the muxer track mapped from its source track, with
                    // its presentation time and sync flag.
                    muxer.WriteSampleData(indexMap[trackIndex], dstBuf, bufferInfo);
                    extractor.Advance();
                }
                muxer.Stop();

                // The input is deleted only after the muxer has stopped cleanly.
                if (delete)
                {
                    new Java.IO.File(inputPath).Delete();
                }
            }
            catch (Java.Lang.IllegalStateException)
            {
                // For a malformed source the partial output is deleted and null returned, and the
                // input is not deleted.
                Console.WriteLine("The source video file is malformed");
                new Java.IO.File(output.FullFilePath).Delete();
                output = null;
            }
            finally
            {
                // Release runs on every path, so the muxer and extractor are freed even after a
                // failure.
                muxer.Release();
                extractor.Release();
            }
            return output;
        }

        MediaCodecBufferFlags ConvertMediaExtractorSampleFlagsToMediaCodecBufferFlags(MediaExtractorSampleFlags mediaExtractorSampleFlag)
        {
            switch (mediaExtractorSampleFlag)
            {
                case MediaExtractorSampleFlags.None:
                    return MediaCodecBufferFlags.None;
                case MediaExtractorSampleFlags.Sync:
                    return MediaCodecBufferFlags.SyncFrame;
                case MediaExtractorSampleFlags.Encrypted:
                    return MediaCodecBufferFlags.None;
            }
            // Any other flag value, including a combination such as sync with encrypted, ends the
            // copy with this exception.
            throw new NotImplementedException("ConvertMediaExtractorSampleFlagsToMediaCodecBufferFlags");
        }
        static int DEFAULT_BUFFER_SIZE = 1 * 1024 * 1024;
    }
}
