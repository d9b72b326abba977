/*
 * Plays a stream link with LibVLC. Both public constructors reset the dashboard's error text and
 * then run the private constructor, which builds the player, routes VLC errors to the status
 * message and adds the chat panel when needed. On load, the virtual Stream_Url yields the link to
 * play, which an override may look up asynchronously. Play starts only if the window is still
 * open; any failure shows the error text instead. Is_Closed is set in Window_Closed, where the
 * player and LibVLC are disposed, and guards against a look-up that finishes after that.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using LibVLCSharp.Shared;
using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// Plays a stream (an IVS/HLS link) in VLC with its title, the watermark, pause and play. A
    /// live class, or a recording with vod chat, gets the Chat_Control side panel; the PDFs and
    /// links opened from its messages go to the dashboard through On_savepdf_toDashBoard and
    /// On_saveLink_toDashBoard.
    /// </summary>
    public partial class IVSPlayer : Window
    {
        public event EventHandler On_savepdf_toDashBoard;
        public event EventHandler On_saveLink_toDashBoard;

        /// <summary>
        /// Read by subclasses: YoutbeLive uses it to choose a live HLS link over a recording's
        /// stream.
        /// </summary>
        protected readonly bool Is_Live_Video;
        private readonly string Video_Link;
        /// <summary>
        /// One LibVLC per window; Window_Closed disposes it after the player made from it.
        /// </summary>
        private readonly LibVLC Lib_VLC = new LibVLC();
        private readonly MediaPlayer Media_Player;
        private readonly Chat_Control Chat;
        /// <summary>
        /// Paused mirrors the state last sent to SetPause; Is_Closed stays false until
        /// Window_Closed.
        /// </summary>
        private bool Paused, Is_Closed;

        public IVSPlayer(string Title, string Video_Link, string Watermark, Dashboard_Window Parent_Window, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string isdrm, string video_filename, string Vod_chat, Shop_Course_Content shop_Course_Content, Bottom Bottom_menu, Live_Video_Data_New live_Video_Data_New, string tile_ID)
            : this(Title, Video_Link, Watermark, Is_Live_Video, user_mobile, user_Name, user_id, chat_Node, res_id, Course_ID, is_locked, Vod_chat, Bottom_menu)
        {
            // Of the extra arguments, only the dashboard is used here, to clear its previous
            // player error.
            Parent_Window.Video_Player_Error = "";
        }

        public IVSPlayer(string Title, string Video_Link, string Watermark, Dashboard_Window Parent_Window, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string isdrm, string video_filename, string Vod_chat, FileResult shop_Course_Content, Bottom Bottom_menu, string tile_ID)
            : this(Title, Video_Link, Watermark, Is_Live_Video, user_mobile, user_Name, user_id, chat_Node, res_id, Course_ID, is_locked, Vod_chat, Bottom_menu)
        {
            Parent_Window.Video_Player_Error = "";
        }

        private IVSPlayer(string Title, string Video_Link, string Watermark, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string Vod_chat, Bottom Bottom_menu)
        {
            InitializeComponent();
            this.Title = Title;
            Video_Title.Text = Title;
            this.Watermark.Text = Watermark;
            this.Video_Link = Video_Link;
            this.Is_Live_Video = Is_Live_Video;
            Media_Player = new MediaPlayer(Lib_VLC);
            // BeginInvoke moves the message to the window's dispatcher, since VLC raises this
            // event off the UI thread.
            Media_Player.EncounteredError += (s, e) => Dispatcher.BeginInvoke(new Action(Show_Play_Error));
            // A recording gets the panel only when Vod_chat is exactly "1".
            if (Is_Live_Video || Vod_chat == "1")
            {
                // res_id must be an integer string; otherwise int.Parse throws and the window is
                // never built.
                Chat = new Chat_Control(user_Name, user_mobile, user_id, chat_Node, int.Parse(res_id), Course_ID, is_locked, true, Vod_chat, Bottom_menu);
                Chat.On_savepdf += (s, e) => On_savepdf_toDashBoard?.Invoke(this, e);
                Chat.On_openWebViewLink += (s, e) => On_saveLink_toDashBoard?.Invoke(this, e);
                Chat.Resource_Clicked += Chat_Resource_Clicked;
                Chat.Focus_On_Main_Window += (s, e) => Focus();
                // Invoke runs Close on the window's thread, whichever thread raises End_session.
                Chat.End_session += (s, e) => Dispatcher.Invoke(Close);
                Chat_Area.Child = Chat;
                // Without chat, the column keeps its XAML width.
                Chat_Column.Width = new GridLength(400);
            }
        }

        /// <summary>
        /// The link VLC plays; YoutbeLive turns its YouTube page link into one.
        /// </summary>
        protected virtual Task<string> Stream_Url(string video_link)
        {
            return Task.FromResult(video_link);
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Video_View.MediaPlayer = Media_Player;
            try
            {
                // A malformed or relative link makes the Uri constructor throw, which the catch
                // below turns into the error message.
                Uri stream = new Uri(await Stream_Url(Video_Link));
                // YoutbeLive's look-up takes a while; once the window has closed, VLC is released
                // and must not be touched.
                if (Is_Closed)
                {
                    return;
                }
                // The player keeps the media it plays, so this handle can be released as soon as
                // Play is called.
                using (Media media = new Media(Lib_VLC, stream))
                {
                    Media_Player.Play(media);
                }
                // Errors that come later from VLC make the message visible again through the
                // handler above.
                Status_Text.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Any failure to find the stream (network, a bad link, a video YouTube will not
                // give) leaves the window open with the message.
                Show_Play_Error();
            }
        }

        private void Show_Play_Error()
        {
            Status_Text.Text = "Unable to play video.";
            Status_Text.Visibility = Visibility.Visible;
        }

        private void Play_Pause_Click(object sender, RoutedEventArgs e)
        {
            Paused = !Paused;
            Media_Player.SetPause(Paused);
            Play_Pause.Content = Paused ? "Play" : "Pause";
        }

        private void Chat_Resource_Clicked(object sender, EventArgs e)
        {
            Poll_Pdf pdf = Chat.Current_Selected_PDF;
            // "#toolbar=0" hides the PDF toolbar, and download is allowed only when
            // is_downloadable is "1". The viewer is modal over the player.
            new Web_Link_Viewer(pdf.pdf_title, pdf.pdf_url + "#toolbar=0", pdf.is_downloadable == "1") { Owner = this, Topmost = true }.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Chat is null when no panel was added.
            Chat?.Dispose_Objects();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Set first, so a Window_Loaded still awaiting Stream_Url returns instead of using the
            // disposed player. The player is stopped and disposed before the LibVLC it came from.
            Is_Closed = true;
            Media_Player.Stop();
            Media_Player.Dispose();
            Lib_VLC.Dispose();
        }
    }
}
