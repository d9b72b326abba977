// Replacement for DotNetTools.SharpGrabber (not served): the YouTube grabber hands the link to
// YoutubeExplode and returns the video's streams as GrabbedMedia.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DotNetTools.SharpGrabber.Grabbed;
using YoutubeExplode;
using YoutubeExplode.Videos.Streams;

namespace DotNetTools.SharpGrabber
{
    public interface IMultiGrabber
    {
        Task<GrabResult> GrabAsync(Uri uri);
    }

    public class GrabberBuilder
    {
        private IMultiGrabber grabber;

        public static GrabberBuilder New()
        {
            return new GrabberBuilder();
        }

        /// <summary>
        /// Kept for the callers' chain; the YouTube grabber needs no shared services.
        /// </summary>
        public GrabberBuilder UseDefaultServices()
        {
            return this;
        }

        public GrabberBuilder AddYouTube()
        {
            grabber = new YouTube_Grabber();
            return this;
        }

        public IMultiGrabber Build()
        {
            return grabber ?? throw new InvalidOperationException("No grabber was added.");
        }
    }

    public class GrabResult
    {
        private readonly List<GrabbedMedia> resources;

        public GrabResult(List<GrabbedMedia> resources)
        {
            this.resources = resources;
        }

        public IEnumerable<T> Resources<T>()
        {
            return resources.OfType<T>();
        }
    }

    internal class YouTube_Grabber : IMultiGrabber
    {
        /// <summary>
        /// One GrabbedMedia per video stream: muxed streams are Both, video-only streams are Video;
        /// Resolution is YouTube's quality label (e.g. "360p", "1080p60"). A link that is not a
        /// YouTube video throws ArgumentException; network or YouTube failures throw as well.
        /// </summary>
        public async Task<GrabResult> GrabAsync(Uri uri)
        {
            using (YoutubeClient client = new YoutubeClient())
            {
                StreamManifest manifest = await client.Videos.Streams.GetManifestAsync(uri.AbsoluteUri);

                return new GrabResult(manifest.GetVideoStreams().Select(stream => new GrabbedMedia()
                {
                    Channels = stream is MuxedStreamInfo ? MediaChannels.Both : MediaChannels.Video,
                    Resolution = stream.VideoQuality.Label,
                    ResourceUri = new Uri(stream.Url)
                }).ToList());
            }
        }
    }
}
