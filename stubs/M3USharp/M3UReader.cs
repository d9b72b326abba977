// Replacement for M3USharp (not served): reads an HLS master playlist's variant streams
// (#EXT-X-STREAM-INF tag and the URI line after it).
using System;
using System.Collections.Generic;

namespace M3USharp
{
    public static class M3UReader
    {
        private const string Stream_Tag = "#EXT-X-STREAM-INF:";

        /// <summary>
        /// Returns null when the text does not start with "#EXTM3U". Each "#EXT-X-STREAM-INF:" tag
        /// gives one stream whose Path is the next non-blank, non-comment line as written
        /// (relative URIs stay relative).
        /// </summary>
        public static M3UFile Parse(string text)
        {
            if (text == null || text.TrimStart().StartsWith("#EXTM3U") == false)
            {
                return null;
            }

            M3UFile file = new M3UFile();
            Dictionary<string, string> pending_attributes = null;

            foreach (string raw_line in text.Split('\n'))
            {
                string line = raw_line.Trim();

                if (line.StartsWith(Stream_Tag))
                {
                    pending_attributes = Parse_Attributes(line.Substring(Stream_Tag.Length));
                }
                else if (pending_attributes != null && line.Length > 0 && line.StartsWith("#") == false)
                {
                    file.Streams.Add(new M3UStream()
                    {
                        ResolutionHeight = Parse_Height(pending_attributes),
                        Path = line
                    });
                    pending_attributes = null;
                }
            }

            return file;
        }

        /// <summary>
        /// Splits an attribute list at commas outside quotes. Example:
        /// BANDWIDTH=1280000,CODECS="avc1.4d401f,mp4a.40.2" gives BANDWIDTH and CODECS (unquoted).
        /// </summary>
        private static Dictionary<string, string> Parse_Attributes(string list)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int start = 0;
            bool in_quotes = false;

            for (int i = 0; i <= list.Length; i++)
            {
                if (i < list.Length && list[i] == '"')
                {
                    in_quotes = !in_quotes;
                }
                else if (i == list.Length || (list[i] == ',' && in_quotes == false))
                {
                    string pair = list.Substring(start, i - start);
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        attributes[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim().Trim('"');
                    }
                    start = i + 1;
                }
            }

            return attributes;
        }

        /// <summary>
        /// RESOLUTION=WxH gives H; a missing or malformed value gives null.
        /// </summary>
        private static int? Parse_Height(Dictionary<string, string> attributes)
        {
            if (attributes.TryGetValue("RESOLUTION", out string resolution))
            {
                string[] parts = resolution.Split('x', 'X');
                if (parts.Length == 2 && int.TryParse(parts[1], out int height))
                {
                    return height;
                }
            }
            return null;
        }
    }

    public class M3UFile
    {
        public List<M3UStream> Streams { get; } = new List<M3UStream>();
    }

    public class M3UStream
    {
        public int? ResolutionHeight { get; set; }
        public string Path { get; set; }
    }
}
