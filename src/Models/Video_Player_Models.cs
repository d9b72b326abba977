// Area 5 models: folder file items, video qualities, resume data and YouTube/JW player JSON.
using System.Collections.Generic;

namespace WelneNia.Models
{
    /// <summary>
    /// Adds nothing to Content_Item. Its own type lets Book_Details_Viewer send clicks on folder
    /// files to folder_Resource_Click rather than Resource_Click.
    /// </summary>
    public class FileResult : Content_Item
    {
    }

    public class Youtube_Video_Quality_And_Link
    {
        public string quality_name { get; set; }
        public string video_link { get; set; }
    }

    public class Resume_Video_Info
    {
        public string resource_id { get; set; }
        public string last_played_seconds { get; set; }
    }

    /// <summary>
    /// Mirrors nested player JSON: streamingData.adaptiveFormats, where each format carries its
    /// MIME type, quality label, URL and audio quality.
    /// </summary>
    public class Youtube_Video_Data
    {
        public Youtube_Streaming_Data streamingData { get; set; }
    }

    public class Youtube_Streaming_Data
    {
        public List<Youtube_Adaptive_Format> adaptiveFormats { get; set; }
    }

    public class Youtube_Adaptive_Format
    {
        public string mimeType { get; set; }
        public string qualityLabel { get; set; }
        public string url { get; set; }
        public string audioQuality { get; set; }
    }

    public class JW_Video_Data
    {
        public List<JW_Playlist_Item> playlist { get; set; }
    }

    public class JW_Playlist_Item
    {
        public List<JW_Source> sources { get; set; }
    }

    public class JW_Source
    {
        public string file { get; set; }
        public string label { get; set; }
        /// <summary>
        /// Nullable, so a source without a height deserializes as null rather than 0.
        /// </summary>
        public int? height { get; set; }
    }
}
