// Replacement for DotNetTools.SharpGrabber's grabbed-media types (not served).
using System;

namespace DotNetTools.SharpGrabber.Grabbed
{
    public enum MediaChannels
    {
        Both,
        Video
    }

    public class GrabbedMedia
    {
        public MediaChannels Channels { get; set; }
        public string Resolution { get; set; }
        public Uri ResourceUri { get; set; }
    }
}
