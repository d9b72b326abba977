using System.Threading.Tasks;
using WelneNia.Models;
using YoutubeExplode;
using YoutubeExplode.Videos.Streams;

namespace WelneNia
{
    /// <summary>
    /// The IVSPlayer window for a YouTube video (a watch?v= link): YoutubeExplode gives the live
    /// HLS link of a live video, else the best video-with-sound stream of a recording, and VLC
    /// plays it with the same chat panel and events.
    /// </summary>
    public class YoutbeLive : IVSPlayer
    {
        public YoutbeLive(string Title, string Video_Link, string Watermark, Dashboard_Window Parent_Window, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string isdrm, string video_filename, string Vod_chat, Shop_Course_Content shop_Course_Content, Bottom Bottom_menu, Live_Video_Data_New live_Video_Data_New, string tile_ID)
            : base(Title, Video_Link, Watermark, Parent_Window, Is_Live_Video, user_mobile, user_Name, user_id, chat_Node, res_id, Course_ID, is_locked, isdrm, video_filename, Vod_chat, shop_Course_Content, Bottom_menu, live_Video_Data_New, tile_ID)
        {
        }

        protected override async Task<string> Stream_Url(string video_link)
        {
            YoutubeClient youtube = new YoutubeClient();
            if (Is_Live_Video)
            {
                return await youtube.Videos.Streams.GetHttpLiveStreamUrlAsync(video_link);
            }
            StreamManifest manifest = await youtube.Videos.Streams.GetManifestAsync(video_link);
            return manifest.GetMuxedStreams().GetWithHighestVideoQuality().Url;
        }
    }
}
