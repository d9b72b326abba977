/*
 * Plays one course video in its own window, using one of two engines. Ordinary links run through
 * two LibVLC players: one shows the picture, and the second plays a separate audio track when the
 * loader finds one. DRM or .mpd links run in a WebView2 page that is driven by injected scripts.
 * The constructor stores the item data, sets up the timers and reads the resume file. When
 * VideoView loads, a background worker turns the link into quality lists or a DRM token, and the
 * UI thread then builds the chat control, attaches the player events and starts playback. Timers
 * and VLC position events update the seek bar, watermark, resume file and validity countdown, and
 * closing reports the remaining validity and saves the resume file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WelneNia.Controls;
using WelneNia.Models;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using M3USharp;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using DotNetTools.SharpGrabber;
using DotNetTools.SharpGrabber.Grabbed;
using WpfAnimatedGif;
using YoutubeExplode;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Video_Player.xaml
    /// </summary>
    public partial class Video_Player : Window
    {
        #region Private Variable Declaration

        /// <summary>
        /// Two separate LibVLC engines. _libVLC backs the picture player, and _audiolibVLC backs
        /// the player that only carries a separate audio track. Both are created in
        /// InitializeVLC_Media_Player and disposed together in Window_Unloaded.
        /// </summary>
        private LibVLC _libVLC;
        private LibVLC _audiolibVLC;

        /// <summary>
        /// _mediaPlayer is attached to VideoView and _audiomediaPlayer to Audio_Player in
        /// Load_Whole_Player_According_To_Initial_Data. Until that runs, VideoView.MediaPlayer and
        /// Audio_Player.MediaPlayer are not these players.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        private MediaPlayer _audiomediaPlayer;

        /// <summary>
        /// One entry per quality label, with its stream link, filled by the JW, YouTube or M3U
        /// loader. Audio_Playlist stays empty unless the YouTube loader adds audio-only streams.
        /// Throughout the class, Audio_Playlist.Count &gt; 0 decides whether the second player is
        /// driven, muted and kept in sync.
        /// </summary>
        private List<Youtube_Video_Quality_And_Link> Video_Playlist = new List<Youtube_Video_Quality_And_Link>();
        private List<Youtube_Video_Quality_And_Link> Audio_Playlist = new List<Youtube_Video_Quality_And_Link>();
        /// <summary>
        /// Synchroniser_and_Loader_Timer is the stall watchdog (every 2 s, or 200 ms after a
        /// stall). Watermark_Relocate_Timer moves the watermark every 5 s.
        /// Video_Resume_File_Updating_Timer refreshes resume data every second.
        /// Video_Player_Time_Setter counts down validity for limited videos. offline_timer polls
        /// the DRM page every second for non-live videos.
        /// </summary>
        private DispatcherTimer Synchroniser_and_Loader_Timer = new DispatcherTimer();
        private DispatcherTimer Watermark_Relocate_Timer = new DispatcherTimer();
        private DispatcherTimer Video_Resume_File_Updating_Timer = new DispatcherTimer();
        private DispatcherTimer Video_Player_Time_Setter = new DispatcherTimer();
        private DispatcherTimer Drm_timer = new DispatcherTimer();
        private DispatcherTimer offline_timer = new DispatcherTimer();


        /// <summary>
        /// The raw link passed in. Initial_Loading_Of_Data URL-decodes and trims it before matching
        /// it against JW, YouTube, m3u8 or mpd patterns.
        /// </summary>
        private string Video_Link = "";
        /// <summary>
        /// Seconds counted as watched. Video_Player_Time_Setter_DoWork and
        /// Navigation_Bars_ValueChanged each add one per counted tick, and Close_MouseDown reports
        /// the total.
        /// </summary>
        public int videoPlayseconds;
        private string video_file;

        /// <summary>
        /// Total length text, built once on the first position update and then reused for every
        /// "elapsed / total" label.
        /// </summary>
        private string Duration_Time_String = "";
        /// <summary>
        /// The last whole-second position that the validity timer charged for. It starts at -1, so
        /// the first tick always counts, even at position 0.
        /// </summary>
        private int Pre_Seconds = -1;
        /// <summary>
        /// Current time of the web player in seconds. check_for_Resume_time presets it from the
        /// resume file for DRM videos, and PlayerCurrentTimeChange compares it with video_dur to
        /// decide whether to resume or restart.
        /// </summary>
        public double CurrentTimes = 0;
        private string User_Mobile = "";
        private string User_Name = "";
        private string User_ID = "";
        private string Chat_Node = "";
        private string Res_ID = "";
        /// <summary>
        /// When this is "1", the web page path is used. The JW, YouTube and m3u8 loaders need
        /// exactly "0". Any other value without an .mpd link loads nothing, so the empty lists lead
        /// to the delayed error close.
        /// </summary>
        private string is_drm = "0";
        private string selected_Video_Quality = "";
        /// <summary>
        /// videoType "7" turns on the validity label, and "11" changes how M3U links are built. A
        /// liveStatus of "2" hides the validity label and skips expiry on the DRM path, while "0"
        /// lets the DRM seek bar show it.
        /// </summary>
        private string videoType = "";
        private string liveStatus = " ";
        /// <summary>
        /// DRM token response. It is kept so the page can be navigated again when the video ends,
        /// or when WebView2 finishes initialising after the token has arrived.
        /// </summary>
        private Models.DrmData urls;

        /// <summary>
        /// The first up, non-loopback interface, plus the counter values from the previous poll,
        /// which the speed monitor subtracts to get per-second traffic.
        /// </summary>
        NetworkInterface networkInterface;
        private long bytesSent;
        private long bytesReceived;

        /// <summary>
        /// JSON list of Resume_Video_Info entries under local app data. It is shared by every
        /// video, keyed by resource id.
        /// </summary>
        private string Video_Resume_File_Path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\Video_Resume_Data.tfv";
        private List<Resume_Video_Info> Resume_Video_List = new List<Resume_Video_Info>();
        /// <summary>
        /// Countdown in one-second ticks. It saves when the value drops below 0 and then resets to
        /// 10, so it passes through 10, 9 … 0 and saves on the 12th tick.
        /// </summary>
        private int Reasume_File_Saving_Time = 10;
        /// <summary>
        /// The resume value read from the file. For VLC playback it is a 0..1 position fraction.
        /// For the web page it is in seconds, matching what each path writes back.
        /// </summary>
        private bool Video_Resume_needed;
        private double Video_Resume_Time;
        private double Remaining_time;

        /// <summary>
        /// The dashboard that opened this window. Its Video_Player_Error is cleared at start and
        /// set by Delay_Close_Timer_Tick when no streams are found.
        /// </summary>
        private Dashboard_Window owner;

        public string Course_Id { get; private set; }

        private bool Is_Live_Video;

        /// <summary>
        /// Read-only view of unlimitedVideo. It is true only when the content's is_limited flag is
        /// "0".
        /// </summary>
        public bool Is_Unlimited { get { return unlimitedVideo; } }

        private string Is_vod_chat;


        /// <summary>
        /// Playback seconds scaled by rate. At 1.5x, each counted tick adds 1.5.
        /// </summary>
        public double Play_Time { get; private set; }
        public double Play_Percentage_Allowed { get; private set; }
        public bool Is_Locked { get; private set; }

        private Bottom Bottom_menu;

        private Chat_Control chat_Control;
        /// <summary>
        /// current and duration hold DRM page times in seconds. isloaded stays false until the page
        /// has returned a duration and the resume seek has been sent.
        /// </summary>
        private double current;
        private double duration;
        private bool isloaded;
        private int current_Seconds;
        private string selected_quality;
        /// <summary>
        /// Blank page used to clear the web view on close. NavigationCompleted skips the player
        /// setup when this page loads.
        /// </summary>
        private string NavigatingURL = "about:blank";
        /// <summary>
        /// Makes sure the WebView2 initialisation in Window_Activated runs only on the first
        /// activation.
        /// </summary>
        private bool FstRun = true;

        #endregion Private Variable Declaration

        /// <summary>
        /// Takes a Shop_Course_Content item. When that is null, live_Video_Data_New must be
        /// non-null, because the else branch reads its fields. The second constructor does the same
        /// setup for a FileResult item.
        /// </summary>
        public Video_Player(string Title, string Video_Link, string Watermark, Dashboard_Window Parent_Window, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string isdrm, string video_filename, string Vod_chat, Shop_Course_Content shop_Course_Content, Bottom Bottom_menu, Live_Video_Data_New live_Video_Data_New, string tile_ID)
        {
            #region VLC Player Initializing

            InitializeComponent();

            // Copies the client theme colours into a fresh object so the XAML bindings for this
            // window resolve against it.
            var theme = new Client_details()
            {
                secondarycolor = App.clientdetails.secondarycolor,
                primarycolor = App.clientdetails.primarycolor,
                logopath = App.clientdetails.logopath,
                version = App.clientdetails.version,
                complementary_color = App.clientdetails.complementary_color,
                foreground_color_1 = App.clientdetails.foreground_color_1,
            };
            this.DataContext = theme;

            this.Video_Link = Video_Link;
            this.Watermark.Text = Watermark;
            this.Bottom_menu = Bottom_menu;


            owner = Parent_Window;
            // Clears any earlier error, so the dashboard only sees a failure from this playback.
            owner.Video_Player_Error = "";
            this.Is_Live_Video = Is_Live_Video;
            this.Title.Text = Title;
            tile_id = tile_ID;
            video_file = video_filename;

            Course_Id = Course_ID;
            this.is_drm = isdrm;
            User_Mobile = user_mobile;
            User_Name = user_Name;
            User_ID = user_id;
            Chat_Node = chat_Node;
            Res_ID = res_id;
            if (shop_Course_Content != null)
            {
                // For type "7", this stores the length already used: for example, video_length
                // 3600 and remaining_time 1200 give 2400. These int.Parse calls sit outside the
                // try below, so a non-numeric value throws out of the constructor.
                if (shop_Course_Content.video_type == "7")
                {

                    videoPlayseconds2 = (int.Parse(shop_Course_Content.video_length) - int.Parse(shop_Course_Content.remaining_time));
                }
                videoType = shop_Course_Content.video_type;
                liveStatus = shop_Course_Content.live_status;

                // "0" marks the video as unlimited. "1" marks it as limited and starts the
                // one-second validity countdown. Any other value leaves unlimitedVideo false
                // without starting the countdown.
                if (shop_Course_Content.extra_params.is_limited == "0")
                {
                    unlimitedVideo = true;
                }

                if (shop_Course_Content.extra_params.is_limited == "1")
                {
                    unlimitedVideo = false;
                    Video_Player_Time_Setter.Tick += Video_Player_Time_Setter_DoWork;
                    Video_Player_Time_Setter.Start();
                }

                // If one conversion fails, the later ones are skipped and those fields keep 0. For
                // example, a bad remaining_time leaves all three at 0.
                try
                {
                    Video_Validity = Convert.ToDouble(shop_Course_Content.remaining_time);
                    videoToaltime = Convert.ToDouble(shop_Course_Content.video_length);
                    video_dur = Convert.ToDouble(shop_Course_Content.video_duration);
                }
                catch
                {

                }
            }
            else
            {
                videoType = live_Video_Data_New.video_type;
                liveStatus = live_Video_Data_New.live_status;
            }
            this.Is_Locked = is_locked;
            Is_vod_chat = Vod_chat;

            // The play buttons stay disabled until the watchdog sees the position move, or the DRM
            // poll reads a time from the page.
            Play_Pause.IsEnabled = false;
            Play_Pauses.IsEnabled = false;
            // Close stays hidden until the five-second dispatcherTimer fires.
            Close.Visibility = Visibility.Hidden;

            //Initializing libvlc and media player
            InitializeVLC_Media_Player();

            // Loading waits for VideoView to load, so the VLC view exists before a player is
            // attached to it.
            VideoView.Loaded += VideoView_Loaded;

            // Unloaded disposes both players and engines under the shared lock.
            this.Unloaded += Window_Unloaded;

            Synchroniser_and_Loader_Timer.Interval = TimeSpan.FromMilliseconds(2000);
            Synchroniser_and_Loader_Timer.Tick += Synchroniser_and_Loader_Timer_Tick;

            Watermark_Relocate_Timer.Interval = TimeSpan.FromSeconds(5);
            Watermark_Relocate_Timer.Tick += Watermark_Relocate_Timer_Tick;

            Video_Resume_File_Updating_Timer.Interval = TimeSpan.FromSeconds(1);
            Video_Resume_File_Updating_Timer.Tick += Video_Resume_File_Updating_Timer_Tick;

            Video_Player_Time_Setter.Interval = TimeSpan.FromSeconds(1);

            Drm_timer.Interval = TimeSpan.FromSeconds(1);
            Drm_timer.Tick += Drm_timer_Tick;

            // The resume file is read before loading starts, so Video_Resume_Time and the resume
            // list entry exist when playback begins and when the timers write to it.
            check_for_Resume_time();
            #endregion VLC Player Initializing

            // Picks the interface to watch. If there is none, StartMonitoringInternetSpeed shows a
            // message and returns without polling.
            networkInterface = GetActiveNetworkInterface();
            StartMonitoringInternetSpeed();
            // Playback start time in Unix milliseconds. Close_MouseDown sends it with the
            // remaining validity.
            long milliseconds = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            videoStartTime = milliseconds.ToString();


            // One-shot timer: after 5 s, its tick shows Close and stops itself.
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();


        }
        /// <summary>
        /// Same setup as the first constructor, for a FileResult item and with the parameters in a
        /// different order. Here network monitoring starts before the timers are configured.
        /// </summary>
        public Video_Player(string Title, string Video_Link, string Watermark, Dashboard_Window Parent_Window, bool Is_Live_Video, string user_mobile, string user_Name, string user_id, string chat_Node, string res_id, string Course_ID, bool is_locked, string isdrm, string video_filename, FileResult shop_Course_Content, Bottom Bottom_menu, Live_Video_Data_New live_Video_Data_New, string tile_ID, string Vod_chat)
        {
            #region VLC Player Initializing

            InitializeComponent();

            var theme = new Client_details()
            {
                secondarycolor = App.clientdetails.secondarycolor,
                primarycolor = App.clientdetails.primarycolor,
                logopath = App.clientdetails.logopath,
                version = App.clientdetails.version,
                complementary_color = App.clientdetails.complementary_color,
                foreground_color_1 = App.clientdetails.foreground_color_1,
            };
            this.DataContext = theme;


            this.Video_Link = Video_Link;
            this.Watermark.Text = Watermark;
            this.Bottom_menu = Bottom_menu;


            owner = Parent_Window;
            owner.Video_Player_Error = "";
            this.Is_Live_Video = Is_Live_Video;
            this.Title.Text = Title;
            tile_id = tile_ID;
            video_file = video_filename;

            Course_Id = Course_ID;
            this.is_drm = isdrm;
            User_Mobile = user_mobile;
            User_Name = user_Name;
            User_ID = user_id;
            Chat_Node = chat_Node;
            Res_ID = res_id;
            if (shop_Course_Content != null)
            {
                if (shop_Course_Content.video_type == "7")
                {
                    // Same used-length calculation as the first constructor: video_length minus
                    // remaining_time, for type "7" only.
                    videoPlayseconds2 =(int.Parse(shop_Course_Content.video_length) - int.Parse(shop_Course_Content.remaining_time));
                }
                videoType = shop_Course_Content.video_type;
                liveStatus = shop_Course_Content.live_status;

                if (shop_Course_Content.extra_params.is_limited == "0")
                {
                    unlimitedVideo = true;
                }

                if (shop_Course_Content.extra_params.is_limited == "1")
                { 
                    unlimitedVideo = false;
                    Video_Player_Time_Setter.Tick += Video_Player_Time_Setter_DoWork;
                    Video_Player_Time_Setter.Start();
                }

                try
                {
                    Video_Validity = Convert.ToDouble(shop_Course_Content.remaining_time);
                    videoToaltime = Convert.ToDouble(shop_Course_Content.video_length);
                    video_dur = Convert.ToDouble(shop_Course_Content.video_duration);
                }
                catch
                {

                }
            }
            else
            {
                videoType = live_Video_Data_New.video_type;
                liveStatus = live_Video_Data_New.live_status;
            }
            this.Is_Locked = is_locked;
            Is_vod_chat = Vod_chat;

            Play_Pause.IsEnabled = false;
            Play_Pauses.IsEnabled = false;
            Close.Visibility = Visibility.Hidden;

            //Initializing libvlc and media player
            InitializeVLC_Media_Player();

            VideoView.Loaded += VideoView_Loaded;

            this.Unloaded += Window_Unloaded;
            // The interface is chosen and monitored here, before the timers, unlike in the first
            // constructor.
            networkInterface = GetActiveNetworkInterface();
            StartMonitoringInternetSpeed();
            Synchroniser_and_Loader_Timer.Interval = TimeSpan.FromMilliseconds(2000);
            Synchroniser_and_Loader_Timer.Tick += Synchroniser_and_Loader_Timer_Tick;

            Watermark_Relocate_Timer.Interval = TimeSpan.FromSeconds(5);
            Watermark_Relocate_Timer.Tick += Watermark_Relocate_Timer_Tick;

            Video_Resume_File_Updating_Timer.Interval = TimeSpan.FromSeconds(1);
            Video_Resume_File_Updating_Timer.Tick += Video_Resume_File_Updating_Timer_Tick;

            Video_Player_Time_Setter.Interval = TimeSpan.FromSeconds(1);

            Drm_timer.Interval = TimeSpan.FromSeconds(1);
            Drm_timer.Tick += Drm_timer_Tick;
            // The resume data must be loaded before the VideoView Loaded handler starts playback.
            check_for_Resume_time();
            #endregion VLC Player Initializing

            long milliseconds = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();
            videoStartTime = milliseconds.ToString();


            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);
            dispatcherTimer.Start();


        }



        public event EventHandler On_savepdf_toDashBoard;
        public event EventHandler On_saveLink_toDashBoard;

        DispatcherTimer dispatcherTimer = new DispatcherTimer();



        /// <summary>
        /// Closes the player when the chat control ends the session, stopping the watchdog and
        /// validity timers before the window closes.
        /// </summary>
        private void Chat_Control_End_session(object sender, EventArgs e)
        {

            Dispatcher.Invoke(() =>
            {
                Synchroniser_and_Loader_Timer.Stop();
                Video_Player_Time_Setter.Stop();
                Close_Window();
            });
        }

        /// <summary>
        /// Passes the chat control's PDF request to dashboard subscribers, with this window as
        /// sender.
        /// </summary>
        private void Chat_Control_Open_PDF(object sender, EventArgs e)
        {
            if (On_savepdf_toDashBoard != null)
                On_savepdf_toDashBoard(this, e);
        }

        /// <summary>
        /// Passes the chat control's link request to dashboard subscribers, with this window as
        /// sender.
        /// </summary>
        private void Chat_Control_Open_Url_Link(object sender, EventArgs e)
        {
            if (On_saveLink_toDashBoard != null)
                On_saveLink_toDashBoard(this, e);
        }

        /// <summary>
        /// Delay_Close_Timer closes the window two seconds after loading finds no streams.
        /// quality_details holds the last VLC quality chosen from the menu. Is_Window_Closed is
        /// volatile because the speed monitor loop reads it on a pool thread.
        /// </summary>
        private DispatcherTimer Delay_Close_Timer = new DispatcherTimer();
        private Youtube_Video_Quality_And_Link quality_details;
        private volatile bool Is_Window_Closed;

        #region Main Player Initial Data Fetch And Set

        /// <summary>
        /// Polls the interface counters once a second on a pool thread, until the window closes.
        /// Each reading is the difference from the previous counter values, which start at 0, so
        /// the first reading covers all traffic since the counters began.
        /// </summary>
        private async void StartMonitoringInternetSpeed()
        {
            if (networkInterface == null)
            {
                MessageBox.Show("No active network interface found.");
                return;
            }

            await Task.Run(async () =>
            {
                while (Is_Window_Closed == false)
                {
                    IPv4InterfaceStatistics statistics = networkInterface.GetIPv4Statistics();
                    long bytesSentNow = statistics.BytesSent;
                    long bytesReceivedNow = statistics.BytesReceived;

                    long bytesSentPerSecond = bytesSentNow - bytesSent;
                    long bytesReceivedPerSecond = bytesReceivedNow - bytesReceived;

                    bytesSent = bytesSentNow;
                    bytesReceived = bytesReceivedNow;

                    // Worked example: 250,000 bytes in a second gives 2,000,000 bits, and
                    // 2,000,000 / 1024 = 1953 Kbps. That is above 1024, so the Mbps branch runs,
                    // and integer division gives 2,000,000 / 1,048,576 = 1, shown as "1.00 Mbps".
                    long speedReceivedKbps = (bytesReceivedPerSecond * 8) / 1024; // Converted to kilobits per second
                    long speedReceivedMbps = (bytesReceivedPerSecond * 8) / (1024 * 1024); // Converted to megabits per second

                    // Yellow means 1 to 1024 Kbps and green means above that. Zero or negative
                    // deltas take the red branch, which shows the bit count with the text "bytes".
                    if (speedReceivedKbps > 0 && speedReceivedKbps <= 1024)
                    {
                        // The pool thread cannot touch WPF elements, so each label and colour
                        // update is marshalled to the UI thread and waited for.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ReceivedSpeedTextBlock.Text = string.Format("{0:F2} Kbps", speedReceivedKbps);
                            Internet_Speed_Logo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 0));
                        });
                    }
                    else if (speedReceivedKbps > 1024)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ReceivedSpeedTextBlock.Text = string.Format("{0:F2} Mbps", speedReceivedMbps);
                            Internet_Speed_Logo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 0));
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ReceivedSpeedTextBlock.Text = string.Format("{0:F2} bytes", bytesReceivedPerSecond* 8);
                            Internet_Speed_Logo.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                        });
                    }

                    // Sleep blocks only the pool thread. The loop rechecks Is_Window_Closed on
                    // each pass, so it ends within about a second of Window_Closed.
                    Thread.Sleep(1000); // Wait for 1 second
                }
            });
        }

        /// <summary>
        /// Returns the first interface that is up and is not loopback, in the order the OS lists
        /// them, or null if there is none.
        /// </summary>
        private NetworkInterface GetActiveNetworkInterface()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface networkInterface in interfaces)
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    return networkInterface;
                }
            }

            return null;
        }
        /// <summary>
        /// One-shot: reveals the Close button once and then stops its own timer.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            Close.Visibility = Visibility.Visible;
            dispatcherTimer.Stop();
        }

        /// <summary>
        /// Creates both engines and players with hardware decoding on. They are not attached to any
        /// view here; Load_Whole_Player_According_To_Initial_Data does that.
        /// </summary>
        private void InitializeVLC_Media_Player()
        {
           
            _libVLC = new LibVLC();
            _mediaPlayer = new MediaPlayer(_libVLC);
            _mediaPlayer.EnableHardwareDecoding = true;

            _audiolibVLC = new LibVLC();
            _audiomediaPlayer = new MediaPlayer(_audiolibVLC);
            _audiomediaPlayer.EnableHardwareDecoding = true;
        }



        /// <summary>
        /// Runs every second. It writes the current position into this video's resume entry and
        /// saves the file about every 12 ticks. check_for_Resume_time always adds an entry for
        /// Res_ID, and any exception on a tick is swallowed.
        /// </summary>
        private void Video_Resume_File_Updating_Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // DRM playback stores seconds read from the page, while VLC playback stores the
                // 0..1 position fraction. check_for_Resume_time and the two start-up paths read
                // the value back in the same unit.
                if (is_drm == "1")
                {
                    Resume_Video_List.Where(x => x.resource_id == Res_ID).FirstOrDefault().last_played_seconds = current.ToString();
                }
                else
                {
                    Resume_Video_List.Where(x => x.resource_id == Res_ID).FirstOrDefault().last_played_seconds = Current_Position.ToString();
                }

                if (Reasume_File_Saving_Time < 0)
                {
                    Save_Video_Resume_File();
                    Reasume_File_Saving_Time = 10;
                }
                else
                    Reasume_File_Saving_Time--;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Loads the resume list and prepares this video's entry. An existing entry sets
        /// Video_Resume_needed and the resume value. A missing entry is added with "0". A missing
        /// file, or JSON that reads as null, starts a fresh list with just this video.
        /// </summary>
        private void check_for_Resume_time()
        {
            if (File.Exists(Video_Resume_File_Path))
            {
                Resume_Video_List = JsonConvert.DeserializeObject<List<Resume_Video_Info>>(File.ReadAllText(Video_Resume_File_Path));
                if (Resume_Video_List != null)
                {
                    if (Resume_Video_List.Any(x => x.resource_id == Res_ID))
                    {
                        var Resume = Resume_Video_List.Where(x => x.resource_id == Res_ID).FirstOrDefault();
                        Video_Resume_needed = true;
                        // For VLC, a saved "0.25" resumes a quarter of the way in. For DRM, a
                        // saved "150" resumes at 150 seconds.
                        Video_Resume_Time = Double.Parse(Resume.last_played_seconds);
                        if (is_drm == "1")
                        {
                            CurrentTimes = Video_Resume_Time;
                        }
                    }
                    else
                    {
                        Resume_Video_List.Add(new Resume_Video_Info()
                        {
                            resource_id = Res_ID,
                            last_played_seconds = "0",
                        });
                        if (is_drm == "1")
                        {
                            CurrentTimes = 0;
                        }
                    }
                    // The early return keeps the loaded list. Only the missing-file and null cases
                    // fall through and replace it with a new one.
                    return;
                }
            }
            Resume_Video_List = new List<Resume_Video_Info>();
            Resume_Video_List.Add(new Resume_Video_Info()
            {
                resource_id = Res_ID,
                last_played_seconds = "0",
            });
            return;
        }

        /// <summary>
        /// Creates the folder when needed and rewrites the whole file from Resume_Video_List, so
        /// entries for other videos read at start-up are written back unchanged.
        /// </summary>
        public void Save_Video_Resume_File()
        {
            FileInfo processor = new FileInfo(Video_Resume_File_Path);
            if (!processor.Directory.Exists)
            {
                processor.Directory.Create();
            }
            File.WriteAllText(Video_Resume_File_Path, JsonConvert.SerializeObject(Resume_Video_List));
        }

        /// <summary>
        /// Moves the watermark to a random spot every 5 s. It stays at least 50 px from the right
        /// and bottom edges, and does not move while the quality menu is open. If the area is
        /// narrower than 50 px, Random.Next throws, and the catch leaves the watermark where it is.
        /// </summary>
        private void Watermark_Relocate_Timer_Tick(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (menuquality.IsVisible == false)
                    {
                        Random rnd = new Random();
                        int x = rnd.Next(0, (int)(Watermark_And_Loading_Area.ActualWidth - 50));

                        int y = rnd.Next(0, (int)(Watermark_And_Loading_Area.ActualHeight - 50));
                        Watermark.Margin = new Thickness(x, y, 0, 0);
                    }
                }
                catch (Exception)
                {

                }
            });
        }

        #endregion Main Player Initial Data Fetch And Set

        /// <summary>
        /// Stall watchdog for VLC playback. If the position has not changed since the last tick
        /// while the player reports playing, it treats playback as stalled. Otherwise it clears the
        /// loading state.
        /// </summary>
        private void Synchroniser_and_Loader_Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Uses the same lock as the position handler and Window_Unloaded, so it never
                // reads a player that is being disposed.
                lock (Prevent_DeadLock)
                {
                    if (VideoView.MediaPlayer.Position > 0 && VideoView.MediaPlayer.IsPlaying)
                    {
                        if (Pre_Time == VideoView.MediaPlayer.Position)
                        {
                            // The spinner only appears while backward_10 is visible. Live playback
                            // hides that control, so live stalls do not show it. The audio player
                            // is paused and marked unsynced, and polling speeds up to 200 ms to
                            // catch the resume quickly.
                            loading.Visibility = backward_10.Visibility == Visibility.Visible ? Visibility.Visible : Visibility.Hidden;
                            Audio_Player.MediaPlayer.Pause();
                            Synced = false;
                            Synchroniser_and_Loader_Timer.Interval = TimeSpan.FromMilliseconds(200);
                        }
                        else
                        {
                            // Progress was seen: hide the spinner, enable the play buttons,
                            // remember this position for the next comparison, and return to
                            // 2-second polling.
                            loading.Visibility = Visibility.Hidden;
                            Play_Pause.IsEnabled = true;
                            Play_Pauses.IsEnabled = true;
                            Pre_Time = VideoView.MediaPlayer.Position;
                            Synchroniser_and_Loader_Timer.Interval = TimeSpan.FromMilliseconds(2000);
                        }
                    }
                }
            }
            catch
            { }
        }


        #region Media Player Event Handler

        /// <summary>
        /// When video starts or resumes, moves the audio player to the video position and starts
        /// it. Marking it unsynced mutes it until the position handler realigns it.
        /// </summary>
        private void MediaPlayer_Playing(object sender, EventArgs e)
        {
            if (Audio_Playlist.Count > 0)
            {
                Audio_Player.MediaPlayer.Position = VideoView.MediaPlayer.Position;
                Audio_Player.MediaPlayer.Play();
                Synced = false;
            }
        }

        /// <summary>
        /// Pauses the separate audio track whenever the video pauses, so it does not keep playing
        /// alone.
        /// </summary>
        private void MediaPlayer_Paused(object sender, EventArgs e)
        {
            if (Audio_Playlist.Count > 0)
            {
                Audio_Player.MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// While this is false, the audio player's volume is held at 0. When it becomes true, the
        /// volume is restored to Volume. Every set also resets Sync_Diff_Average.
        /// </summary>
        public bool Synced
        {
            get
            {
                return _Synced;
            }
            set
            {
                _Synced = value;
                if (Audio_Playlist.Count > 0)
                {
                    Audio_Player.MediaPlayer.Volume = value ? Volume : 0;
                }
                Sync_Diff_Average = 0;
            }
        }
        public string currenttime;

        /// <summary>
        /// Raised on a VLC thread. The work is queued to the UI thread without waiting, and the
        /// lock is taken there, so the VLC thread never waits for the UI thread. Updates that run
        /// after the window has closed are skipped, because Window_Unloaded disposes the players.
        /// </summary>
        private void MediaPlayer_PositionChanged(object sender, MediaPlayerPositionChangedEventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                lock (Prevent_DeadLock)
                {
                    if (Is_Window_Closed) return;
                    float _Current_Position = VideoView.MediaPlayer.Position;
                    long totalduration = VideoView.MediaPlayer.Media.Duration;

                    // Whole seconds played. For example, a duration of 600000 ms at position 0.5
                    // gives 300.
                    int CurrentTime = (int)(totalduration * _Current_Position / 1000f);
                   
                    // Built only once, on the first event that has a duration.
                    if (string.IsNullOrWhiteSpace(Duration_Time_String))
                    {
                        Duration_Time_String = Get_Time_String_From_Seconds((int)totalduration / 1000);
                    }

                    float seconds_diff = Audio_Playlist.Count > 0 ? Audio_Player.MediaPlayer.Position : 0;
                    // Stops updating the bar and label once the current second reaches the total
                    // length.
                    if (CurrentTime < (int)totalduration / 1000)
                    {
                        // The bar follows the video only while its cursor is Hand, which marks a
                        // seekable video. Live playback uses the Arrow cursor and keeps the bar at
                        // 1.
                        Navigation_Bar.Value = Navigation_Bar.Cursor == Cursors.Hand ? _Current_Position : 1;
                        // e.Position times the duration in ms gives the elapsed time. For example,
                        // 0.25 × 600000 shows 00:02:30.
                        Elapsed_Time.Text = TimeSpan.FromMilliseconds(e.Position * totalduration).ToString(@"hh\:mm\:ss") + " / " + Duration_Time_String;
                        new_var = _Current_Position;
                    }

                    // For limited type "7" videos, shows the remaining validity and playback rate,
                    // unless liveStatus is "2".
                    if (videoType == "7" && unlimitedVideo == false)
                    {
                        if (liveStatus == "2")
                        {
                            Validity_Speed.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            Validity_Speed.Visibility = Visibility.Visible;
                            Validity_Speed.Text = "Validity : " + Get_Time_String_From_Seconds((int)Video_Validity) + "  (" + VideoView.MediaPlayer.Rate.ToString("0.00") + "X)";
                        }
                    }

                    if (loading.Visibility == Visibility.Visible)
                    {
                        loading.Visibility = Visibility.Collapsed;
                    }

                    #region SyncAudio

                    // While unsynced, and once the audio player reports a position, the audio is
                    // moved to the video position plus Sync_Diff_Average. As soon as the measured
                    // difference is non-zero, Synced is set to true, which unmutes the audio and
                    // clears the average. A difference of exactly 0 leaves it unsynced, so this
                    // repeats on the next event.
                    if (Audio_Playlist.Count > 0)
                    {
                        var Diff = seconds_diff - _Current_Position;
                        if (seconds_diff > 0 && !Synced)
                        {
                            Audio_Player.MediaPlayer.Position = _Current_Position + Sync_Diff_Average;
                            Sync_Diff_Average = Diff;

                            if (Sync_Diff_Average != 0)
                            {
                                Synced = true;
                            }
                        }
                    }

                    #endregion SyncAudio
                }
            });
        }

        private void harvest_Video_PositionChange()
        {

        }

        private void Audio_MediaPlayer_Position_Changed(object sender, MediaPlayerPositionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Runs every second for limited videos. It stores the VLC position in the resume entry,
        /// then charges validity only when the whole-second position has moved since the last tick,
        /// so time spent paused costs nothing. Any exception, such as a player with no media, is
        /// swallowed.
        /// </summary>
        private void Video_Player_Time_Setter_DoWork(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {  
                    float _Current_Position = VideoView.MediaPlayer.Position;
                    long totalduration = VideoView.MediaPlayer.Media.Duration;
                    int CurrentTime = (int)(totalduration * _Current_Position / 1000f);
                    if (string.IsNullOrWhiteSpace(Duration_Time_String))
                    {
                        Duration_Time_String = Get_Time_String_From_Seconds((int)totalduration / 1000);
                    }

                    Resume_Video_List.Where(x => x.resource_id == Res_ID).FirstOrDefault().last_played_seconds = Current_Position.ToString();

                    if (Is_Live_Video == false && Is_Unlimited == false)
                    {
                        // When validity runs out, playback stops, the user is told, and
                        // Close_MouseDown reports and closes.
                        if (Video_Validity <= 0)
                        {
                            Video_Validity = 0;
                            VideoView.MediaPlayer.Stop();
                            MessageBox.Show("Video Validity has expired.", "Information", MessageBoxButton.OK);
                            Close_MouseDown(null, null);
                        }
                        else
                        {
                            // Each counted tick subtracts the playback rate, so validity of 100 at
                            // 2x lasts 50 counted ticks, and Play_Time grows by the same amount.
                            if (CurrentTime != Pre_Seconds)
                            {
                                videoPlayseconds++;
                                Pre_Seconds = CurrentTime;
                                Video_Validity -= VideoView.MediaPlayer.Rate;
                                Play_Time += VideoView.MediaPlayer.Rate;

                                Validity_Speed.Text = "Validity : " + Get_Time_String_From_Seconds((int)Video_Validity) + "  (" + VideoView.MediaPlayer.Rate.ToString("0.00") + "X)";
                            }
                        }
                    }
                }
                catch
                {

                }
            });
        }


        #endregion Media Player Event Handler

        /// <summary>
        /// Stops the watchdog and validity timers before closing, so neither fires against a
        /// closing window.
        /// </summary>
        private void Close_Window()
        {
            
            Synchroniser_and_Loader_Timer.Stop();
            Video_Player_Time_Setter.Stop();
            Close();
        }

        /// <summary>
        /// Hours are not wrapped at 24 and are not zero-padded. For example, 90061 s gives
        /// "25:01:01".
        /// </summary>
        private string Get_Time_String_From_Seconds(int Time)
        {
            TimeSpan time = TimeSpan.FromSeconds(Time);
            return $"{time.Days * 24 + time.Hours}:{time.Minutes:D2}:{time.Seconds:D2}";
        }

        #region Media Player Loading

        /// <summary>
        /// Loading runs on a BackgroundWorker so the network downloads inside it do not block the
        /// UI thread. endReached starts the same work again on a new worker.
        /// </summary>
        private void VideoView_Loaded(object sender, RoutedEventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorker_DoWork;
            worker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Initial_Loading_Of_Data();
        }

        /// <summary>
        /// Sends the link to one loader and then sets up the player UI. The checks run in order:
        /// JW, YouTube and m3u8 need is_drm "0", and an .mpd link or is_drm "1" goes to the DRM
        /// path. A link that contains both "youtube" and ".m3u8" therefore takes the YouTube
        /// loader.
        /// </summary>
        private async void Initial_Loading_Of_Data()
        {
            string url = HttpUtility.UrlDecode(Video_Link).Trim();
            using (var client = new WebClient())
            {

                if (url.ToLower().Contains("content.jwplatform.com") && is_drm == "0")
                {
                    Load_JW_Video_Data(url, client);
                }
                else if (url.ToLower().Contains("youtube") && is_drm == "0")
                {
                    Load_Youtube_Video_Data(url);
                }
                else if (url.ToLower().Contains(".m3u8") && is_drm == "0")
                {
                    Load_M3U_Video_Data(url, client);
                }
                else if (url.ToLower().Contains(".mpd") || is_drm == "1")
                {
                   // The client's access and secret keys are sent Base64-encoded to fetch a DRM
                   // token for video_file.
                   string acc = Base64Encode(App.clientdetails.acesskey);
                   string sec = Base64Encode(App.clientdetails.secretkey);
                    urls = await API_Manager.GetDrmURLVideo(video_file, acc, sec);
                    // After the await, this may no longer be on a thread that owns the UI, so the
                    // DRM layout switch is marshalled to the UI thread. It hides the VLC view and
                    // controls, and shows the web view and the DRM control row.
                    Dispatcher.Invoke(() =>
                    {
                        VideoView.Visibility = Visibility.Hidden;
                        Controls.Visibility = Visibility.Hidden;
                        Drm_control.Visibility = Visibility.Visible;
                        webView21.Visibility = Visibility.Visible;
                        Drm_row.Height = new GridLength(50);
                        // Live DRM playback hides the speed, skip and play controls and shows Go
                        // Live. Recorded videos start the one-second page poll instead.
                        if (Is_Live_Video == true)
                        {
                            menuspeeds.Visibility = Visibility.Collapsed;
                            forward_10.Visibility = Visibility.Hidden;
                            backward_10.Visibility = Visibility.Hidden;
                            Navigation_Bars.Value = 1;
                            Navigation_Bars.Cursor = Cursors.Arrow;
                            Play_Pauses.Visibility = Visibility.Hidden;
                            Elapsed_Times.Visibility = Visibility.Hidden;
                            Go_Live_Btns.Visibility = Visibility.Visible; 
                            forward_10_btn.Visibility = Visibility.Hidden;
                            backward_10_btn.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            offline_timer.Tick += PlayerCurrentTimeChange;
                            offline_timer.Interval = new TimeSpan(0, 0, 1);
                            offline_timer.Start();
                        }

                        try
                        {
                            // If WebView2 is not initialised yet, this throws and is ignored. The
                            // CoreWebView2InitializationCompleted handler then navigates with the
                            // same token.
                            webView21.CoreWebView2.Navigate(App.clientdetails.drmplayerurl + "?token=" + urls.data.token + "");
                        }
                        catch
                        {

                        }

                        try
                        {
                            LoadDRMChat();
                        }
                        catch (Exception ex)
                        {

                        }

                    });
                }
            }

            // Non-DRM setup happens on the UI thread, in this order. First the qualities are
            // sorted. Next the chat control is built and the players are attached. Then playback
            // starts, and finally the result is checked and the quality menu is built. Playback
            // needs VideoView.MediaPlayer to be attached first, and the menu needs the selected
            // quality chosen during playback to tick the current item.
            if (is_drm != "1")
                Dispatcher.Invoke(() =>
                {
                    VideoView.Visibility = Visibility.Visible;
                    Controls.Visibility = Visibility.Visible;
                    Drm_control.Visibility = Visibility.Hidden;
                    webView21.Visibility = Visibility.Hidden;
                    Drm_row.Height = new GridLength(0);
                    Order_Video_Quality_Levels();
                    Load_Whole_Player_According_To_Initial_Data();
                    Load_Fetched_Data_To_Players();
                    Check_And_Report_Error_Or_Initialize_Default_Data_To_Player();
                });
        }

        /// <summary>
        /// Sets up the pause icon and the chat control for the DRM layout, wiring the same chat
        /// events as the VLC path.
        /// </summary>
        private void LoadDRMChat()
        {
            _Pauses.Visibility = Visibility.Visible;
            _Plays.Visibility = Visibility.Hidden;
            Drawers.Text = Is_vod_chat == "1" ? "Vod Chat" : "Bookmark";
            Drawers.Text = Is_Live_Video ? "Chat" : "Bookmark";

            // Here chat is enabled only for live videos, and the vod chat flag is passed as null.
            chat_Control = new Chat_Control(User_Name, User_Mobile, User_ID, Chat_Node, int.Parse(Res_ID), Course_Id, Is_Locked, Is_Live_Video, null, Bottom_menu);
            Chat_Area.Child = chat_Control;
            chat_Control.Seek_To_Time += chat_Control_Seek_To_Time;
            chat_Control.Resource_Clicked += Chat_Control_Resource_Clicked;
            chat_Control.Add_Bookmark_Click += Chat_Control_Add_Bookmark_Click;
            chat_Control.Focus_On_Main_Window += Chat_Control_Focus_On_Main_Window;
            chat_Control.On_openWebViewLink += Chat_Control_Open_Url_Link;
            chat_Control.On_savepdf += Chat_Control_Open_PDF;
            chat_Control.End_session += Chat_Control_End_session;

            webView21.CoreWebView2.ExecuteScriptAsync("document.getElementsByClassName('hiddenQuality')").ContinueWith(y =>
            {
                if (y.IsFaulted == false)
                {
                    var qualities = y.Result;
                }
            });
        }

        /// <summary>
        /// offline_timer tick, once a second. Until isloaded is set, it reads the duration from the
        /// page and applies the starting volume, rate and resume seek. It then checks for expiry
        /// and reads the current time to update the bar, labels and resume entry. Script results
        /// come back as JSON text, so an unavailable value arrives as the string "null".
        /// </summary>
        private void PlayerCurrentTimeChange(object sender, EventArgs e)
        {
            string durationScript = "";
            string currentTimeScript = "";
            try
            {
                // DRM pages are read through the shaka player object, and other pages through the
                // first video element found with jQuery.
                if (is_drm == "1")
                {
                    durationScript = "my_video_1_shaka_api.duration";
                    currentTimeScript = "my_video_1_shaka_api.currentTime";
                }
                else
                {
                    durationScript = "$('#video')[0].duration";
                    currentTimeScript = "$('#video')[0].currentTime";
                }

                webView21.CoreWebView2.ExecuteScriptAsync(durationScript).ContinueWith(y =>
                {
                    if (isloaded == false && y.IsFaulted == false)
                    {
                        string CurrentTime = y.Result;
                        // ContinueWith runs off the UI thread, so every control update in these
                        // callbacks goes through Dispatcher.Invoke.
                        Dispatcher.Invoke(() =>
                        {
                            if (CurrentTime != "null")
                            {
                                duration = Convert.ToDouble(CurrentTime);
                                Totalduration = duration;
                                Navigation_Bars.Maximum = duration;
                                SetmaxMedia(Convert.ToDouble(duration));

                                if (is_drm == "1")
                                {
                                    // Starts at half volume and normal speed.
                                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).volume = 0.5");
                                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).playbackRate = 1");
                                }
                                else
                                {
                                    webView21.CoreWebView2.ExecuteScriptAsync("$('#video')[0].volume = 0.5");
                                    webView21.CoreWebView2.ExecuteScriptAsync("document.querySelector('video').playbackRate = 1");
                                }

                                _Setting.ContextMenu.UpdateDefaultStyle();

                                if (is_drm == "1")
                                {
                                    // A saved position at or past video_dur restarts from 0. For
                                    // example, a saved 1800 with video_dur 1800 starts at 0, while
                                    // a saved 600 resumes at 600 seconds.
                                    double start_Time = (int)CurrentTimes >= video_dur ? 0 : Video_Resume_Time;
                                    Navigation_Bars.Value = start_Time;
                                    current = start_Time;
                                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).currentTime=" + current.ToString());
                                }
                                else
                                {
                                    webView21.CoreWebView2.ExecuteScriptAsync("$('#video')[0].currentTime = " + Video_Resume_Time.ToString());
                                    webView21.CoreWebView2.ExecuteScriptAsync("document.querySelector('video').playbackRate = 1");
                                }
                                isloaded = true;
                            }
                        });
                    }
                });

                // Expiry applies only to limited videos whose liveStatus is not "2". It stops the
                // page, tells the user, reports through Close_MouseDown and disposes the web view.
                if (Video_Validity <= 0 && unlimitedVideo == false && liveStatus != "2")
                {
                    Video_Validity = 0;
                    webView21.CoreWebView2.Stop();
                    MessageBox.Show("Video Validity has expired.", "Information", MessageBoxButton.OK);
                    Close_MouseDown(null, null);
                    webView21.Dispose();
                    return;
                }

                webView21.CoreWebView2.ExecuteScriptAsync(currentTimeScript).ContinueWith(y =>
                {
                    if (y.IsFaulted == false)
                    {
                        string CurrentTime = y.Result;
                        Dispatcher.Invoke(() =>
                        {
                            if (CurrentTime != "null")
                            {
                                current = Convert.ToDouble(CurrentTime);
                                // When the page reaches the full duration, playback restarts by
                                // navigating to the player page again with the same token.
                                if (current == Totalduration)
                                {
                                    current = 0;
                                    webView21.CoreWebView2.Stop();
                                    webView21.CoreWebView2.Navigate(App.clientdetails.drmplayerurl + "?token=" + urls.data.token + "");
                                }
                                // SetMedia stores this time in duration and sets isloaded. At time
                                // 0, isloaded is reset, so the next tick runs the duration branch
                                // and its resume seek again.
                                SetMedia(Convert.ToDouble(current));
                                if (duration == 0)
                                {
                                    isloaded = false;
                                    return;
                                }

                                Navigation_Bars.Value = current;
                                TimeSpan elapsed = TimeSpan.FromSeconds(current);
                                // Hours only, with no days. For example, 3725 s shows as 01:02:05.
                                string elapsed_Text = string.Format("{0:D2}:{1:D2}:{2:D2}", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
                                TimeSpan total = TimeSpan.FromSeconds(Totalduration);
                                string total_Text = string.Format("{0:D2}:{1:D2}:{2:D2}", total.Hours, total.Minutes, total.Seconds);
                                Elapsed_Times.Text = elapsed_Text + "/" + total_Text;
                                CurrentTimes = Convert.ToDouble(CurrentTime);
                                // DRM resume entries hold seconds, which check_for_Resume_time
                                // later reads back into Video_Resume_Time.
                                Resume_Video_List.Where(x => x.resource_id == Res_ID).FirstOrDefault().last_played_seconds = current.ToString();
                                Navigation_Bars.Value = current;
                                Play_Pause.IsEnabled = true;
                                Play_Pauses.IsEnabled = true;
                            }
                        });
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Each change to the DRM seek bar's value charges one second of validity and counts one
        /// played second. The poll moves the bar once a second while playing, and ValueChanged does
        /// not fire when the value is unchanged, as when paused. The label only shows for limited
        /// videos with liveStatus "0".
        /// </summary>
        private void Navigation_Bars_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Video_Validity--;
            videoPlayseconds++;
            if (unlimitedVideo == false && liveStatus == "0")
            {
                Validity_Speed.Visibility = Visibility.Visible;
                Validity_Speed.Text = "Validity : " + Get_Time_String_From_Seconds((int)Video_Validity);
            }
        }

        private void Drm_timer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called by the DRM poll with the current time. It overwrites duration and marks the page
        /// as loaded.
        /// </summary>
        public void SetMedia(double Duration)
        {
            duration = Duration;
            isloaded = true;
        }

        /// <summary>
        /// Sets the DRM seek bar's range to the page duration in seconds, so bar values are
        /// seconds.
        /// </summary>
        public void SetmaxMedia(double max)
        {
            Navigation_Bars.Maximum = max;
        }

        /// <summary>
        /// Sorts numerically after removing "p": "1080p", "360p", "720p" becomes 360, 720, 1080. If
        /// any label does not parse, the exception is swallowed and the list keeps its loader
        /// order.
        /// </summary>
        private void Order_Video_Quality_Levels()
        {
            try
            {
                Video_Playlist = Video_Playlist.OrderBy(x => int.Parse(x.quality_name.Replace("p", ""))).ToList();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shows the pause icon, builds a new chat control, and attaches the VLC players and their
        /// events. Chat is enabled for live videos, or when the vod chat flag is "1".
        /// </summary>
        private void Load_Whole_Player_According_To_Initial_Data()
        {
            _Pause.Visibility = Visibility.Visible;
            _Play.Visibility = Visibility.Collapsed;
            Drawer.Text = Is_Live_Video ? "Chat" : Is_vod_chat == "1" ? "Vod Chat" : "Bookmark";

            bool Is_Chat_Enabled = false;
            if (Is_Live_Video || Is_vod_chat == "1")
            {
                Is_Chat_Enabled = true;
            }

            // On a replay, the previous chat control is disposed before it is replaced.
            chat_Control?.Dispose_Objects();
            chat_Control = new Chat_Control(User_Name, User_Mobile, User_ID, Chat_Node, int.Parse(Res_ID), Course_Id, Is_Locked, Is_Chat_Enabled, Is_vod_chat, Bottom_menu);
            Chat_Area.Child = chat_Control;
            chat_Control.Seek_To_Time += chat_Control_Seek_To_Time;
            chat_Control.Resource_Clicked += Chat_Control_Resource_Clicked;
            chat_Control.Add_Bookmark_Click += Chat_Control_Add_Bookmark_Click;
            chat_Control.Focus_On_Main_Window += Chat_Control_Focus_On_Main_Window;
            chat_Control.On_openWebViewLink += Chat_Control_Open_Url_Link;
            chat_Control.On_savepdf += Chat_Control_Open_PDF;
            chat_Control.End_session += Chat_Control_End_session;

            VideoView.MediaPlayer = _mediaPlayer;
            VideoView.MediaPlayer.Fullscreen = true;
            // Each handler is removed before being added, so reloading after the end does not
            // attach it twice.
            VideoView.MediaPlayer.Paused -= MediaPlayer_Paused;
            VideoView.MediaPlayer.Paused += MediaPlayer_Paused;
            VideoView.MediaPlayer.Playing -= MediaPlayer_Playing;
            VideoView.MediaPlayer.Playing += MediaPlayer_Playing;
            VideoView.MediaPlayer.PositionChanged -= MediaPlayer_PositionChanged;
            VideoView.MediaPlayer.PositionChanged += MediaPlayer_PositionChanged;
            VideoView.MediaPlayer.EndReached -= MediaPlayer_EndReached;
            VideoView.MediaPlayer.EndReached += MediaPlayer_EndReached;
            VideoView.MediaPlayer.Buffering -= MediaPlayer_Buffering;
            VideoView.MediaPlayer.Buffering += MediaPlayer_Buffering;
            // Attaches the audio-only player to its view. Even when there is no separate audio, it
            // stays attached.
            Audio_Player.MediaPlayer = _audiomediaPlayer;
        }


        private void Chat_Control_Focus_On_Main_Window(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// If any stream was found, it clears the dashboard error. On the first load, it builds the
        /// quality menu; replays skip this so items are not added again. It also shows the
        /// watermark and starts moving it. With no streams, the window closes after 2 s with an
        /// error for the dashboard.
        /// </summary>
        private void Check_And_Report_Error_Or_Initialize_Default_Data_To_Player()
        {
            if (Video_Playlist.Count > 0 || Audio_Playlist.Count > 0)
            {
                owner.Video_Player_Error = "";
                if (isvideoReplay == false) Load_Quality_Levels();
                // Live playback hides backward_10, so its spinner is cleared here at once. For
                // recorded videos, the spinner stays until the watchdog or position handler sees
                // progress.
                if (backward_10.Visibility != Visibility.Visible) loading.Visibility = Visibility.Hidden;
                Controls.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
                Watermark.Visibility = Visibility.Visible;
                Watermark_Relocate_Timer.Start();
            }
            else
            {
                Delay_Close_Timer.Interval = TimeSpan.FromSeconds(2);
                Delay_Close_Timer.Tick += Delay_Close_Timer_Tick;
                Delay_Close_Timer.Start();
            }
        }

        private void Load_Fetched_Data_To_Players()
        {
            // Live playback hides speed, skip, play and elapsed controls, pins the bar at 1 with a
            // non-seek cursor, and shows Go Live.
            if (Is_Live_Video == true)
            {
                menuspeed.Visibility = Visibility.Collapsed;
                forward_10.Visibility = Visibility.Hidden;
                backward_10.Visibility = Visibility.Hidden;
                Navigation_Bar.Value = 1;
                Navigation_Bar.Cursor = Cursors.Arrow;
                Play_Pause.Visibility = Visibility.Hidden;
                Elapsed_Time.Visibility = Visibility.Hidden;
                Go_Live_Btn.Visibility = Visibility.Visible;
            }

            if (Video_Playlist.Count > 0)
            {
                try
                {
                    // A replay after the end reopens the quality that was last selected, at full
                    // volume.
                    if (isvideoReplay == true)
                    {
                        string linklink = Video_Playlist.Where(x => x.quality_name.Contains(selected_quality)).FirstOrDefault().video_link;
                        using (var Current_Playing_Video_Media = new Media(_libVLC, new Uri(linklink)))
                        {
                            if (isvideoReplay == false)
                            {
                                selected_Video_Quality = linklink;
                            }
                            else
                            {
                                selected_Video_Quality = selected_quality;
                            }
                            VideoView.MediaPlayer.Play(Current_Playing_Video_Media);
                            VideoView.MediaPlayer.Volume = 100;

                            if (Video_Resume_needed)
                            {
                                VideoView.MediaPlayer.Position = (float)Video_Resume_Time;
                                Video_Resume_needed = false;
                            }

                            Synchroniser_and_Loader_Timer.Start();
                        }
                    }
                    else
                    {
                        // The first load prefers 360, then 480, 720 and 1080, by label substring,
                        // and otherwise takes the first entry. For example, a list holding only
                        // "240p" and "720p" plays "720p".
                        Youtube_Video_Quality_And_Link Default_Playing_Video_Media = Video_Playlist.Where(x => x.quality_name.Contains("360")).FirstOrDefault();
                        if (Default_Playing_Video_Media == null) { Default_Playing_Video_Media = Video_Playlist.Where(x => x.quality_name.Contains("480")).FirstOrDefault(); }
                        if (Default_Playing_Video_Media == null) { Default_Playing_Video_Media = Video_Playlist.Where(x => x.quality_name.Contains("720")).FirstOrDefault(); }
                        if (Default_Playing_Video_Media == null) { Default_Playing_Video_Media = Video_Playlist.Where(x => x.quality_name.Contains("1080")).FirstOrDefault(); }
                        if (Default_Playing_Video_Media == null) { Default_Playing_Video_Media = Video_Playlist.FirstOrDefault(); }

                        if (Default_Playing_Video_Media != null)
                        {
                            using (var Current_Playing_Video_Media = new Media(_libVLC, new Uri(Default_Playing_Video_Media.video_link)))
                            {
                                selected_Video_Quality = Default_Playing_Video_Media.quality_name;
                                selected_quality = Default_Playing_Video_Media.quality_name;
                                VideoView.MediaPlayer.Play(Current_Playing_Video_Media);
                                // When a separate audio track exists, the video player is muted so
                                // sound comes only from Audio_Player.
                                VideoView.MediaPlayer.Volume = Audio_Playlist.Count > 0 ? 0 : 100;

                                if (Video_Resume_needed)
                                {
                                    // Applies the saved VLC fraction right after Play, and clears
                                    // the flag so later loads do not seek again.
                                    VideoView.MediaPlayer.Position = (float)Video_Resume_Time;
                                    Video_Resume_needed = false;
                                }

                                Synchroniser_and_Loader_Timer.Start();
                                Video_Resume_File_Updating_Timer.Start();
                            }
                        }
                        else
                        {
                            MessageBox.Show("No video available in the playlist.");
                        }
                    }
                }
                catch
                {
                    Video_Playlist.Clear();
                    Audio_Playlist.Clear();
                }

                try
                {
                    // Starts the first audio stream. Setting Volume to 100 routes to the audio
                    // player, because Audio_Playlist is not empty.
                    if (Audio_Playlist.Count > 0)
                    {
                        using (var Audio_Playing_Video_Media = new Media(_libVLC, new Uri(Audio_Playlist.FirstOrDefault().video_link)))
                        {
                            Audio_Player.MediaPlayer.Play(Audio_Playing_Video_Media);
                            Volume = 100;
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Reads an HLS master playlist and adds one entry per distinct resolution height, named by
        /// the bare number, for example "720". Parse or download failures leave the list as it was.
        /// </summary>
        private void Load_M3U_Video_Data(string url, WebClient client)
        {
            try
            {
                M3UFile m3UFiles = M3UReader.Parse(client.DownloadString(url));

                if (m3UFiles != null)
                {
                    foreach (var stream in m3UFiles.Streams)
                    {
                        // For type "11", every quality keeps the master playlist URL as its link.
                        if (videoType == "11")
                        {
                            if (Video_Playlist.Any(x => x.quality_name == stream.ResolutionHeight.ToString()) == false)
                            {
                                Video_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                {
                                    quality_name = stream.ResolutionHeight.ToString(),
                                    video_link = url
                                });
                            }
                        }
                        else
                        {
                            // Otherwise, the stream path replaces the last URL segment. For
                            // example, ".../dir/master.m3u8" with path "720/index.m3u8" becomes
                            // ".../dir/720/index.m3u8".
                            if (Video_Playlist.Any(x => x.quality_name == stream.ResolutionHeight.ToString()) == false)
                            {
                                Video_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                {
                                    quality_name = stream.ResolutionHeight.ToString(),
                                    video_link = url.Split(new string[] { url.Split('/').LastOrDefault() }, StringSplitOptions.RemoveEmptyEntries)[0] + stream.Path
                                });
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fetches a DRM token for video_file and, on the UI thread, navigates the web view to the
        /// client's DRM player page with it.
        /// </summary>
        private async void Load_MPD_Video_Data(string url, WebClient client)
        {
           
            string acc = Base64Encode("YOUR_ACCESS_KEY");
            string sec = Base64Encode("YOUR_SECRET_KEY");
            Models.DrmData urls = await API_Manager.GetDrmURLVideo(video_file, acc, sec);
            Dispatcher.Invoke(() =>
            {
                webView21.CoreWebView2.Navigate(App.clientdetails.drmplayerurl + "?token=" + urls.data.token + "");
            });
        }

        /// <summary>
        /// UTF-8 bytes, then Base64. For example, "ab" becomes "YWI=".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Downloads the page. If the page mentions an m3u playlist, qualities are read from that
        /// HLS playlist. Otherwise SharpGrabber is tried, and if it throws, formats are parsed from
        /// the page's embedded player JSON. An outer failure leaves the lists as they are, which
        /// leads to the error close when they are empty.
        /// </summary>
        private void Load_Youtube_Video_Data(string url)
        {
            try
            {
                string Response = "";
                using (var client = new WebClient())
                {
                    Response = client.DownloadString(url);
                }

                if (Response.ToLower().Contains(".m3u"))
                {
                    var m3u = Response.Split(new string[] { "https://" }, StringSplitOptions.None).Where(x => x.ToLower().Contains(".m3u"));
                    if (m3u.Count() > 0)
                    {
                        var link = "https://" + m3u.FirstOrDefault().Split(new string[] { ".m3u8" }, StringSplitOptions.None).FirstOrDefault() + ".m3u8";
                        using (var client = new WebClient())
                        {
                            Response = client.DownloadString(link);
                        }

                        foreach (var obj in Response.Split("#EXT-X-STREAM-INF:", StringSplitOptions.None).Where(x => x.Contains("RESOLUTION=")).ToList())
                        {
                            // The quality is the height from RESOLUTION plus "p":
                            // "RESOLUTION=1280x720,..." gives "720p". The link is the last https
                            // fragment in the block, up to ".m3u8".
                            var quality = obj.Split("RESOLUTION=", StringSplitOptions.None).LastOrDefault().Split(',').FirstOrDefault().Split('x').LastOrDefault() + "p";
                            var quality_link = "https://" + obj.Split("https://", StringSplitOptions.None).LastOrDefault().Split(".m3u8", StringSplitOptions.None).FirstOrDefault() + ".m3u8";
                            Video_Playlist.Add(new Youtube_Video_Quality_And_Link
                            {
                                quality_name = quality,
                                video_link = quality_link,
                            });
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to find hls media link");
                    }
                }
                else
                {
                    try
                    {
                        IMultiGrabber grabber =
                            GrabberBuilder.New()
                                .UseDefaultServices()
                                .AddYouTube()
                                .Build();

                        // .Result blocks the worker thread until grabbing finishes. Only resources
                        // carrying both audio and video are kept, so every entry goes to
                        // Video_Playlist.
                        var Format_Data = Task.Run(async () => await grabber.GrabAsync(new Uri(url))).Result.Resources<GrabbedMedia>().Where(x => x.Channels == MediaChannels.Both);

                        foreach (var formats in Format_Data)
                        {
                            if (formats.Channels == MediaChannels.Both)
                            {
                                if (Video_Playlist.Any(x => x.quality_name == formats.Resolution) == false)
                                {
                                    Video_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                    {
                                        quality_name = formats.Resolution,
                                        video_link = formats.ResourceUri.AbsoluteUri,
                                    });
                                }
                            }
                            else if (formats.Channels == MediaChannels.Video)
                            {
                                if (Audio_Playlist.Any(x => x.quality_name == formats.Resolution) == false)
                                {
                                    Audio_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                    {
                                        quality_name = formats.Resolution,
                                        video_link = formats.ResourceUri.AbsoluteUri,
                                    });
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Fallback: parses the ytInitialPlayerResponse JSON embedded in the page.
                        Youtube_Video_Data video_Data = JsonConvert.DeserializeObject<Youtube_Video_Data>(Response.Split(new string[] { "var ytInitialPlayerResponse = " }, StringSplitOptions.None).Last().Split(new string[] { ";</script>" }, StringSplitOptions.None).First());

                        // Video-only mp4 formats fill Video_Playlist by quality label. Audio
                        // formats fill Audio_Playlist, so these videos play through the two synced
                        // players.
                        foreach (var formats in video_Data.streamingData.adaptiveFormats.Where(x => x.mimeType.Contains("video") && x.mimeType.Contains("mp4")))
                        {
                            if (Video_Playlist.Any(x => x.quality_name == formats.qualityLabel) == false)
                            {
                                Video_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                {
                                    quality_name = formats.qualityLabel,
                                    video_link = formats.url,
                                });
                            }
                        }
                        foreach (var formats in video_Data.streamingData.adaptiveFormats.Where(x => x.mimeType.Contains("audio")))
                        {
                            // "AUDIO_QUALITY_MEDIUM" becomes "medium"; only the first format of
                            // each level is kept.
                            if (Audio_Playlist.Any(x => x.quality_name == formats.audioQuality.Replace("AUDIO_QUALITY_", "").ToLower()) == false)
                            {
                                Audio_Playlist.Add(new Youtube_Video_Quality_And_Link()
                                {
                                    quality_name = formats.audioQuality.Replace("AUDIO_QUALITY_", "").ToLower(),
                                    video_link = formats.url,
                                });
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Takes the media id from the link's last path segment, up to the first '-', and loads
        /// that media's JSON from JW Player's public media API. Sources that are HLS, or that have
        /// no height, are dropped.
        /// </summary>
        private void Load_JW_Video_Data(string url, WebClient client)
        {
            try
            {
                string tempurl = "https://cdn.jwplayer.com/v2/media/" + url.Split('/').LastOrDefault().Split('-').FirstOrDefault();
                var obj = JsonConvert.DeserializeObject<JW_Video_Data>(client.DownloadString(tempurl)).playlist.FirstOrDefault().sources.Where(x => x.file.Contains(".m3u") == false && x.height.HasValue == true);
                try
                {
                    // OrderBy sorts everything before yielding, so a label that does not parse
                    // throws before anything is added. The catch then adds every source once, in
                    // API order.
                    foreach (var q in obj.OrderBy(x => int.Parse(x.label.Replace("p", "").Trim())))
                    {
                        var quality = q.label;
                        var quality_link = q.file;
                        Video_Playlist.Add(new Youtube_Video_Quality_And_Link
                        {
                            quality_name = quality,
                            video_link = quality_link,
                        });
                    }
                }
                catch
                {
                    foreach (var q in obj)
                    {
                        var quality = q.label;
                        var quality_link = q.file;
                        Video_Playlist.Add(new Youtube_Video_Quality_And_Link
                        {
                            quality_name = quality,
                            video_link = quality_link,
                        });
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs on the UI thread. It stops itself, leaves an error for the dashboard, and closes
        /// the window.
        /// </summary>
        private void Delay_Close_Timer_Tick(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                Delay_Close_Timer.Stop();
                owner.Video_Player_Error = "Unable to get video data.";
                Close();
            });
        }

        /// <summary>
        /// Adds one checkable item per quality to the VLC quality menu. The Tag carries the
        /// playlist entry for MenuItem_Click_Quality, and the item whose name matches
        /// selected_Video_Quality starts checked.
        /// </summary>
        private void Load_Quality_Levels()
        {
            foreach (Youtube_Video_Quality_And_Link quality in Video_Playlist)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = quality.quality_name;
                menuItem.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                menuItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 28, 28));
                menuItem.IsCheckable = true;
                if (quality.quality_name == selected_Video_Quality)
                {
                    menuItem.IsChecked = true;
                }
                menuItem.Click += MenuItem_Click_Quality;
                menuItem.Tag = quality;

                menuquality.Items.Add(menuItem);
            }
        }

        private void MediaPlayer_Buffering(object sender, MediaPlayerBufferingEventArgs e)
        {
        }
        /// <summary>
        /// Raised off the UI thread, so the work is invoked on it. Recorded videos reset to the
        /// start, show play icons, and reload. Live videos do nothing here.
        /// </summary>
        private void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (Is_Live_Video == false)
                    {
                        Current_Position = 0;
                        _Pauses.Visibility = Visibility.Collapsed;
                        _Pause.Visibility = Visibility.Collapsed;
                        _Plays.Visibility = Visibility.Visible;
                        _Play.Visibility = Visibility.Visible;
                        endReached();
                    }
                }
                catch (Exception ex)
                {
                }
            });
        }
        /// <summary>
        /// isvideoReplay is set by endReached. It makes later loads reopen the selected quality and
        /// skip rebuilding the quality menu. Video_Validity is the remaining validity in seconds,
        /// and videoToaltime is the length reported on close.
        /// </summary>
        private bool isvideoReplay = false;
        public double Video_Validity;
        public string Video_length;

         private  string videoStartTime = "";
        private double videoToaltime;
        private string tile_id;
        private bool unlimitedVideo;
        private double video_dur;
        private double Totalduration;
        private int v;
        private bool isSeeking;
        public float new_var;
        /// <summary>
        /// Runs the whole loading path again, including the network fetch, on a new worker, with
        /// the spinner showing.
        /// </summary>
        private void endReached()
        {
            loading.Visibility = Visibility.Visible;
            isvideoReplay = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorker_DoWork;
            worker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted; ;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Disposes both players and their LibVLC instances under the shared lock, so the position
        /// handler and the watchdog cannot touch a player mid-dispose.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            lock (Prevent_DeadLock)
            {
                _mediaPlayer.Stop();
                _mediaPlayer.Dispose();
                _libVLC.Dispose();
                _audiomediaPlayer.Stop();
                _audiomediaPlayer.Dispose();
                _audiolibVLC.Dispose();
            }
        }

        #endregion Media Player Loading

        #region Player Controls

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pauses playback, captures the current time as text, and opens the bookmark dialog
        /// modally. Playback resumes however the dialog closes. Only a confirmed dialog passes the
        /// video id, time text and note to the chat control.
        /// </summary>
        private void Chat_Control_Add_Bookmark_Click(object sender, EventArgs e)
        {
            string Current_Video_Position = "";
            if (is_drm == "1")
            {
                _Pause_MouseDown(_Pause, null);
                Current_Video_Position = Get_Time_String_From_Seconds(Convert.ToInt32(current)).ToString();
                webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).pause();");
            }
            else
            {
                if (VideoView.MediaPlayer.IsPlaying == false)
                {
                    _Pause_MouseDown(_Pause, null);
                }
                // Milliseconds times the fraction, divided by 1000. For example, 600000 × 0.25
                // gives 150 s, shown as "0:02:30".
                Current_Video_Position = Get_Time_String_From_Seconds((int)(VideoView.MediaPlayer.Media.Duration * Current_Position / 1000f));
                _Pause_MouseDown(_Pause, null);
            }

            Add_Bookmark_Window add_Bookmark_Window = new Add_Bookmark_Window(Current_Video_Position);
            add_Bookmark_Window.Owner = this;
            add_Bookmark_Window.Topmost = true;
            if (add_Bookmark_Window.ShowDialog() == true)
            {
                _Play_MouseDown(_Play, null);
                chat_Control.Video_ID = Res_ID;
                chat_Control.Video_Time = Current_Video_Position;
                chat_Control.Bookmark_Info = add_Bookmark_Window.Bookmark_Text;
            }
            else
            {
                _Play_MouseDown(_Play, null);
            }

            try
            {

                if (is_drm == "1")
                {
                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).play();");
                }
                else
                {
                    _Play_MouseDown(_Play, null);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Empty larger units are left out, and seconds always appear. For example, 3725 gives
        /// "1hrs, 2min, 5sec.".
        /// </summary>
        private string GetTimeFromSeconds(int seconds)
        {

            string time = "";
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            if (t.Days > 0) time += t.Days.ToString() + "days,  ";

            if (t.Hours > 0) time += t.Hours.ToString() + "hrs, ";

            if (t.Minutes > 0) time += t.Minutes.ToString() + "min, ";

            time += t.Seconds.ToString() + "sec.";

            return time;

        }
        /// <summary>
        /// Pauses playback, shows the chat's selected PDF in a modal viewer, then resumes and takes
        /// focus back.
        /// </summary>
        private void Chat_Control_Resource_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (is_drm == "1")
                {
                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).pause();");
                }
                else
                {
                    _Pause_MouseDown(_Pause, null);
                }
            }
            catch
            {

            }

            // One client app id gets NewPdf_Viwer. All others get Web_Link_Viewer, with the PDF
            // toolbar hidden through "#toolbar=0" and downloads allowed only when is_downloadable
            // is "1".
            if (App.clientdetails.appid == "655")
            {
                NewPdf_Viwer pdf_Viwer = new NewPdf_Viwer(chat_Control.Current_Selected_PDF.pdf_title, chat_Control.Current_Selected_PDF.pdf_url);
                pdf_Viwer.Topmost = true;
                pdf_Viwer.Owner = this;
                pdf_Viwer.ShowDialog();
            }
            else
            {
                Web_Link_Viewer pdf_Viwer = new Web_Link_Viewer(chat_Control.Current_Selected_PDF.pdf_title, chat_Control.Current_Selected_PDF.pdf_url + "#toolbar=0", chat_Control.Current_Selected_PDF.is_downloadable == "1");
                pdf_Viwer.Topmost = true;
                pdf_Viwer.Owner = this;
                pdf_Viwer.ShowDialog();
            }
           
            try
            {

                if (is_drm == "1")
                {
                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).play();");
                }
                else
                {
                    _Play_MouseDown(_Play, null);
                }
            }
            catch
            {

            }

            Focus();
        }

        /// <summary>
        /// Seeks to the chat item's time and plays. DRM pages get seconds: 90000 ms becomes 90. VLC
        /// gets a fraction of the duration: 90000 / 600000 = 0.15, which Current_Position clamps
        /// and applies to both players.
        /// </summary>
        private void chat_Control_Seek_To_Time(object sender, EventArgs e)
        {
            loading.Visibility = Visibility.Visible;
            if (is_drm == "1")
            {
                webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).currentTime=" + TimeSpan.FromMilliseconds(chat_Control.Seek_Milliseconds).TotalSeconds.ToString());
                _Play_MouseDown(null, null);
            }
            else
            {
                double percentage = chat_Control.Seek_Milliseconds * 1d / VideoView.MediaPlayer.Media.Duration;
                Current_Position = (float)percentage;
                _Play_MouseDown(null, null);
            }
            Focus();
        }

        /// <summary>
        /// Stops the timers and, for DRM, blanks the page. Limited videos then report the remaining
        /// validity, start time, total length and counted seconds before closing. Window_Closed
        /// calls this too; the remaining time is reported once.
        /// </summary>
        private void Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Watermark_Relocate_Timer.Stop();
            try
            {
                Video_Player_Time_Setter.Stop();
            }
            catch
            {

            }
            Synchroniser_and_Loader_Timer.Stop();
            offline_timer.Stop();
            // With validity at 0, the expiry paths have already stopped the web view, so the page
            // is only cleared here otherwise.
            if (is_drm == "1" && Video_Validity != 0)
            {
                webView21.CoreWebView2.Stop();
                webView21.CoreWebView2.Navigate(NavigatingURL);
            }

            // The remaining validity is reported as a whole number. For example, 123.6 is sent as
            // "123".
            remainingtime = (this.Video_Validity - 0);
              
            // End time in Unix milliseconds, reported along with the start time taken in the
            // constructor.
            long currentmillis = new DateTimeOffset(DateTime.Now).ToUnixTimeMilliseconds();

            try
            {
                 if (unlimitedVideo == false && Remaining_Time_Reported == false)
                {
                    Remaining_Time_Reported = true;
                    API_Manager.Update_remainingtime(Course_Id, currentmillis.ToString(), ((int)remainingtime).ToString(), videoStartTime, tile_id, videoToaltime.ToString(), "7", User_ID, Res_ID, videoPlayseconds.ToString());
                    Close();
                }
                else
                {
                    Close();
                }

            }
            catch
            {


            }
        }
    
        public double remainingtime;
        private bool Remaining_Time_Reported;

        /// <summary>
        /// DRM playback plays the page and restarts the one-second poll. VLC playback resumes the
        /// player. Both icon sets switch to pause.
        /// </summary>
        private void _Play_MouseDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                if (is_drm == "1")
                {
                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).play();");
                    offline_timer.Start();
                }
                else
                {
                    VideoView.MediaPlayer.Play();
                }

                _Pause.Visibility = Visibility.Visible;
                _Play.Visibility = Visibility.Collapsed;
                _Pauses.Visibility = Visibility.Visible;
                _Plays.Visibility = Visibility.Collapsed;
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// DRM pause also stops the poll, so the bar stops moving and validity is not charged while
        /// paused.
        /// </summary>
        private void _Pause_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (is_drm == "1")
                {
                    webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).pause();");
                    offline_timer.Stop();
                }
                else
                {
                    VideoView.MediaPlayer.Pause();
                }
                _Pause.Visibility = Visibility.Collapsed;
                _Play.Visibility = Visibility.Visible;
                _Pauses.Visibility = Visibility.Collapsed;
                _Plays.Visibility = Visibility.Visible;
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// MediaPlayer.Time is in milliseconds, so this moves back 10 s. The spinner shows until
        /// the watchdog or the position handler sees playback move.
        /// </summary>
        private void backward_10_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                loading.Visibility = Visibility.Visible;
                VideoView.MediaPlayer.Time -= 10000;
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// Moves forward 10 s. The spinner shows until the watchdog or the position handler sees
        /// playback move.
        /// </summary>
        private void forward_10_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                loading.Visibility = Visibility.Visible;
                VideoView.MediaPlayer.Time += 10000;
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// Clamps to 0..100: 150 becomes 100, and -5 becomes 0. DRM pages get a 0..1 value (70
        /// becomes 0.7). With a separate audio track, the audio player is set; otherwise the video
        /// player is. Both volume bars follow.
        /// </summary>
        public int Volume
        {
            get { return Audio_Volume; }
            set
            {
                int vol = (value < 0) ? 0 : (value > 100) ? 100 : value;

                if (is_drm == "1")
                {
                    Dispatcher.Invoke(() =>
                    {
                        double temp = Convert.ToDouble(vol) / 100;
                        webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).volume=" + temp.ToString());
                    });
                }
                else if (Audio_Playlist.Count > 0)
                {
                    Audio_Player.MediaPlayer.Volume = vol;
                }
                else
                {

                    VideoView.MediaPlayer.Volume = vol;
                }
                Volume_Bars.Value = vol;
                Volume_Bar.Value = vol;
                Audio_Volume = vol;
            }
        }

        private bool mouseCaptured;

        /// <summary>
        /// The click's share of the bar width times its maximum. For example, 60 px on a 120 px bar
        /// with maximum 100 gives 50. Errors are shown in a message box.
        /// </summary>
        private void Volume_Bar_Down(object sender, MouseButtonEventArgs e)
        {
            try
            {

                if (is_drm == "1")
                {
                    mouseCaptured = true;
                    double x = e.GetPosition(Volume_Bars).X;
                    double percentsss = x / (Volume_Bars.ActualWidth);
                    Volume = (int)((percentsss) * Volume_Bars.Maximum);
                }
                else
                {
                    mouseCaptured = true;
                    double x = e.GetPosition(Volume_Bar).X;
                    double percentsss = x / (Volume_Bar.ActualWidth);
                    Volume = (int)((percentsss) * Volume_Bar.Maximum);
                    double CurrentLocation = Convert.ToDouble(Volume);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            Focus();
        }

        /// <summary>
        /// Opens the settings image's context menu, giving it the image's DataContext so the bound
        /// theme colours apply.
        /// </summary>
        private void _Setting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var Settings = sender as Image;
                if (Settings != null)
                {
                    Settings.ContextMenu.DataContext = Settings.DataContext;
                    Settings.ContextMenu.IsOpen = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches the DRM or VLC icon pair, collapses the title bar, closes the chat column if it
        /// is open, and sets the VLC fullscreen flag.
        /// </summary>
        private void _FullScreen_In_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (is_drm == "1")
                {
                    _FullScreen_Ins.Visibility = Visibility.Collapsed;
                    _FullScreen_Outs.Visibility = Visibility.Visible;
                }
                else
                {
                    _FullScreen_In.Visibility = Visibility.Collapsed;
                    _FullScreen_Out.Visibility = Visibility.Visible;
                }
                Title_Bar.Height = new GridLength(0);
                if (Grid_Column_Chat_Area.ActualWidth != 0)
                    Chat_Open_Close_MouseDown(Chat_Open_Close, null);
                VideoView.MediaPlayer.Fullscreen = true;
            }
            catch
            {
            }
            Focus();
        }

        /// <summary>
        /// Restores the icons and the 30 px title bar, and clears the VLC fullscreen flag.
        /// </summary>
        private void _FullScreen_Out_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (is_drm == "1")
                {
                    _FullScreen_Ins.Visibility = Visibility.Visible;
                    _FullScreen_Outs.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _FullScreen_In.Visibility = Visibility.Visible;
                    _FullScreen_Out.Visibility = Visibility.Collapsed;
                }
                
                Title_Bar.Height = new GridLength(30);
                VideoView.MediaPlayer.Fullscreen = false;
            }
            catch
            {
            }
            Focus();
        }

        private void _Play_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        #region Player Sliders

        /// <summary>
        /// Applies the rate to the video player, and to the audio player when there is one. Setting
        /// it marks the audio unsynced so the position handler realigns it.
        /// </summary>
        public float Playback_Rate
        {
            get
            {
                return _Playback_Rate;
            }
            set
            {
                VideoView.MediaPlayer.SetRate(value);
                if (Audio_Playlist.Count > 0)
                {
                    Audio_Player.MediaPlayer.SetRate(value);
                }
                _Playback_Rate = value;
                Synced = false;
            }
        }

        private int Audio_Volume = 0;
        private float _Playback_Rate;
        private string volume_Value;

        /// <summary>
        /// Unchecks the clicked item's siblings so the speed menu works like radio buttons, then
        /// reads the rate from whichever item is checked. DRM sets the page's playbackRate, and VLC
        /// goes through Playback_Rate. If none is checked, the empty string fails to convert and
        /// the rate stays as it was.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(is_drm=="1")
                {
                    if (sender is MenuItem)
                    {
                        IEnumerable<MenuItem> siblings = null;
                        var mi = (MenuItem)sender;

                        if (mi.Parent is ContextMenu)
                        {
                            siblings = (((ContextMenu)mi.Parent).Items).OfType<MenuItem>();
                        }

                        if (mi.Parent is MenuItem)
                        {
                            siblings = (((MenuItem)mi.Parent).Items).OfType<MenuItem>();
                        }

                        if (siblings != null)
                        {
                            foreach (MenuItem item in siblings)
                            {
                                if (item.IsCheckable && item != mi)
                                {
                                    item.IsChecked = false;
                                }
                            }
                        }
                    }
                    var data = "";
                    if (speed1xs.IsChecked) data = "1"; else if (speed2xs.IsChecked) data = "2"; else if (speed1_75xs.IsChecked) data = "1.75"; else if (speed1_5xs.IsChecked) data = "1.5"; else if (speed1_25xs.IsChecked) data = "1.25"; else if (speed0_7xs.IsChecked) data = "0.75"; else if (speed0_5xs.IsChecked) data = "0.5";
                    var speed_data = Convert.ToDouble(data);
                    Dispatcher.Invoke(() =>
                    {
                        webView21.CoreWebView2.ExecuteScriptAsync("document.getElementById('my_video_1_shaka_api').playbackRate = " + speed_data.ToString());
                    });
                }
                else
                {
                        if (sender is MenuItem)
                        {
                            IEnumerable<MenuItem> siblings = null;
                            var mi = (MenuItem)sender;

                            if (mi.Parent is ContextMenu)
                            {
                                siblings = (((ContextMenu)mi.Parent).Items).OfType<MenuItem>();
                            }

                            if (mi.Parent is MenuItem)
                            {
                                siblings = (((MenuItem)mi.Parent).Items).OfType<MenuItem>();
                            }

                            if (siblings != null)
                            {
                                foreach (MenuItem item in siblings)
                                {
                                    if (item.IsCheckable && item != mi)
                                    {
                                        item.IsChecked = false;
                                    }
                                }
                            }
                        }

                        var data1 = "";
                        if (speed1x.IsChecked) data1 = "1"; else if (speed2x.IsChecked) data1 = "2"; else if (speed1_75x.IsChecked) data1 = "1.75"; else if (speed1_5x.IsChecked) data1 = "1.5"; else if (speed1_25x.IsChecked) data1 = "1.25"; else if (speed0_7x.IsChecked) data1 = "0.75"; else if (speed0_5x.IsChecked) data1 = "0.5";
                        var speed_data1 = Convert.ToDouble(data1);
                        Playback_Rate = (float.Parse(data1));
                    
                }
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// Switches quality. Siblings are unchecked first, as in the speed menu.
        /// </summary>
        private void MenuItem_Click_Quality(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    loading.Visibility = Visibility.Visible;
                    Dispatcher.Invoke(() =>
                    {
                        IEnumerable<MenuItem> siblings = null;
                        var mi = (MenuItem)sender;

                        if (mi.Parent is ContextMenu)
                        {
                            siblings = (((ContextMenu)mi.Parent).Items).OfType<MenuItem>();
                        }

                        if (mi.Parent is MenuItem)
                        {
                            siblings = (((MenuItem)mi.Parent).Items).OfType<MenuItem>();
                        }

                        if (siblings != null)
                        {
                            foreach (MenuItem item in siblings)
                            {
                                if (item.IsCheckable && item != mi)
                                {
                                    item.IsChecked = false;
                                }
                            }
                        }

                        // DRM items carry a negative index string set in NavigationCompleted.
                        // jQuery's :eq with a negative index counts from the end, so with items
                        // Auto, 720, 360 tagged -3, -2, -1, choosing 720 clicks the
                        // second-from-last page menu entry.
                        if (is_drm == "1")
                        {
                            var quality_details = (mi.Tag as string);
                            webView21.CoreWebView2.ExecuteScriptAsync("document.getElementsByClassName('vjs-menu-item-text').length").ContinueWith(x =>
                            {
                                if (x.IsFaulted == false && string.IsNullOrWhiteSpace(x.Result) == false)
                                {
                                    string quality = "$('.vjs-menu-item-text:eq('+" + int.Parse(quality_details).ToString() + "+')').click();";
                                    Dispatcher.Invoke(() =>
                                    {
                                        webView21.CoreWebView2.ExecuteScriptAsync(quality);
                                    });
                                }
                            });
                        }
                        else
                        {

                            // VLC: the current fraction is kept, the first playlist link whose
                            // name contains the chosen label is played, volume is restored (100 if
                            // it was 0), and the position is put back.
                            this.quality_details = (mi.Tag as Youtube_Video_Quality_And_Link);
                            selected_quality = this.quality_details.quality_name;
                            float cp = Current_Position;
                            Media Current_Playing_Video_Media = new Media(_libVLC, new Uri(Video_Playlist.Where(x => x.quality_name.Contains(this.quality_details.quality_name)).FirstOrDefault().video_link));

                            try
                            {
                                VideoView.MediaPlayer.Play(Current_Playing_Video_Media);
                                _Pause.Visibility = Visibility.Visible;
                                _Play.Visibility = Visibility.Collapsed;
                                VideoView.MediaPlayer.Volume = (Volume == 0) ? 100 : Volume;
                                VideoView.MediaPlayer.Position = cp;
                            }
                            finally
                            {
                                Current_Playing_Video_Media?.Dispose();
                            }
                        }

                    });
                }
            }
            catch
            {

            }
            Focus();
        }

        /// <summary>
        /// A 0..1 fraction, clamped. It moves both players and the VLC bar, then marks the audio
        /// unsynced so it gets realigned.
        /// </summary>
        public float Current_Position
        {
            get
            {
                return VideoView.MediaPlayer.Position;
            }
            set
            {
                float temp = (value < 0) ? 0 : (value > 1) ? 1 : value;
                VideoView.MediaPlayer.Position = temp;
                if (Audio_Playlist.Count > 0)
                {
                    Audio_Player.MediaPlayer.Position = temp;
                }
                if (value > 0 || value < 1) Navigation_Bar.Value = temp;
                Synced = false;
            }
        }

        /// <summary>
        /// Pre_Time is the position from the watchdog's previous tick. Prevent_DeadLock is the lock
        /// shared by the watchdog, the position handler and Window_Unloaded. Sync_Diff_Average is
        /// the offset added when realigning audio.
        /// </summary>
        private float Pre_Time = 0;
        private object Prevent_DeadLock = new object();
        private float Inc_Dec_Percent;
        private float Sync_Diff_Average = 0;
        private bool _Synced = false;
        public int videoPlayseconds2;
        private float _Current_Position;
        private bool isDragging;

        /// <summary>
        /// Drag seeking: only while the left button went down on the bar, the cursor marks it
        /// seekable, and the button is still pressed. For example, x = 300 on a 600 px bar seeks to
        /// 0.5.
        /// </summary>
        private void Navigation_Bar_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (isDragging == false)
                {
                    return;
                }

                if (Navigation_Bar.Cursor == Cursors.Hand && Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    double x = e.GetPosition(Navigation_Bar).X;
                    Current_Position = (float)(x / Navigation_Bar.ActualWidth);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Click seeking. DRM: x / width × Maximum gives seconds, so 150 px of 600 on a 1200 s
        /// video seeks to 300 s. VLC: x / width gives the 0..1 fraction.
        /// </summary>
        private void Navigation_Down(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (is_drm == "1")
                {
                    if (Navigation_Bars.Cursor == Cursors.Hand && Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            double x = e.GetPosition(Navigation_Bars).X;
                            var per = (x / Navigation_Bars.ActualWidth) * Navigation_Bars.Maximum;
                            Navigation_Bars.Value = per;
                            current = per;
                            webView21.CoreWebView2.ExecuteScriptAsync("(my_video_1_shaka_api).currentTime=" + current.ToString());
                        });
                    }
                }
                else
                {
                    if (Navigation_Bar.Cursor == Cursors.Hand && Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        double x = e.GetPosition(Navigation_Bar).X;
                        Current_Position = (float)(x / Navigation_Bar.ActualWidth);
                    }
                }

                loading.Visibility = Visibility.Visible;
            }
            catch
            {

            }
            Focus();
        }

        #endregion Player Sliders

        /// <summary>
        /// Registers this window as the current handle. In DRM mode, the first activation starts
        /// WebView2 initialisation, and Wait pumps messages until it completes.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Helper.Set_Current_Window_Handle(this);

            if (is_drm == "1" && FstRun == true) { FstRun = false; InitAsync(); Wait(); }
        }

        /// <summary>
        /// Toggles the chat column between 400 px and hidden.
        /// </summary>
        private void Chat_Open_Close_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Grid_Column_Chat_Area.ActualWidth == 0)
            {
                Grid_Column_Chat_Area.Width = new GridLength(400);
            }
            else
            {
                Grid_Column_Chat_Area.Width = new GridLength(0);
            }
            Focus();
        }

        /// <summary>
        /// Saves the resume file right away, because the timer writes it only about every 12 s.
        /// Is_Window_Closed ends the speed monitor loop and skips later position updates.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Is_Window_Closed = true;
            Close_MouseDown(null, null);
            Video_Resume_File_Updating_Timer.Stop();
            Save_Video_Resume_File();
        }

        /// <summary>
        /// Disposes the chat control's objects before the window closes. Failures are ignored.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                chat_Control?.Dispose_Objects();
            }
            catch
            {

            }
        }

        #endregion Player Controls

        #region Player Keyboard Controls

        /// <summary>
        /// Keys go to the player only while the user is not typing in chat. Exceptions, such as a
        /// key press before the chat control exists, are swallowed.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (chat_Control.Is_Typing == false)
                {
                    Window_Key_Pressed(e.Key);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Esc leaves fullscreen or closes, Space toggles play, Left and Right skip 10 s, and F
        /// toggles fullscreen. Other keys are ignored.
        /// </summary>
        private void Window_Key_Pressed(Key key)
        {
            switch (key)
            {
                case Key.Escape:
                    Exit_FullScreen_Or_Player();
                    break;

                case Key.Space:
                    Play_Pause_Video();
                    break;

                case Key.Right:
                    Go_Forward_10_Sec();
                    break;

                case Key.Left:
                    Go_Back_10_Sec();
                    break;

                case Key.F:
                    FullScreen_In_Or_Out();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// DRM playback has no VLC player; its pause button shows while the page plays.
        /// </summary>
        private void Play_Pause_Video()
        {
            if (is_drm == "1" ? _Pauses.Visibility == Visibility.Visible : VideoView.MediaPlayer.IsPlaying)
            {
                _Pause_MouseDown(null, null);
            }
            else
            {
                _Play_MouseDown(null, null);
            }
        }

        /// <summary>
        /// Decides by the VLC icon pair, clicking whichever of enter or leave fullscreen is
        /// currently visible.
        /// </summary>
        private void FullScreen_In_Or_Out()
        {
            if (_FullScreen_In.IsVisible)
            {
                MyExt.PerformClick(_FullScreen_In);
            }
            else
            {
                MyExt.PerformClick(_FullScreen_Out);
            }
        }

        /// <summary>
        /// Esc first leaves fullscreen. Only when the leave icon is not visible does it close the
        /// player.
        /// </summary>
        private void Exit_FullScreen_Or_Player()
        {
            if (_FullScreen_Out.IsVisible)
            {
                MyExt.PerformClick(_FullScreen_Out);
            }
            else
            {
                Close_MouseDown(null, null);
            }
        }

        /// <summary>
        /// Skipping is ignored for live videos.
        /// </summary>
        private void Go_Forward_10_Sec()
        {
            if (Is_Live_Video == false)
            {
                forward_10_MouseDown(null, null);
            }
        }

        private void Go_Back_10_Sec()
        {
            if (Is_Live_Video == false)
            {
                backward_10_MouseDown(null, null);
            }
        }

        #endregion Player Keyboard Controls

        

        /// <summary>
        /// Sets the position to the end, then reopens the selected quality stream, restoring volume
        /// (100 if it was 0) and position.
        /// </summary>
        private void Go_Live_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            loading.Visibility = Visibility.Visible;
            Dispatcher.Invoke(() =>
            {
                try
                {
                    Current_Position = 1;
                    using (Media Current_Playing_Video_Media = new Media(_libVLC, new Uri(Video_Playlist.Where(x => x.quality_name.Contains(selected_quality)).FirstOrDefault().video_link)))
                    {
                        VideoView.MediaPlayer.Play(Current_Playing_Video_Media);
                        VideoView.MediaPlayer.Volume = Volume == 0 ? 100 : Volume;
                        VideoView.MediaPlayer.Position = Current_Position;
                    }
                }
                catch
                {

                }
                Focus();
            });
        }

        /// <summary>
        /// Takes focus back when the speed menu closes, so keyboard shortcuts reach the window
        /// again.
        /// </summary>
        private void menuspeed_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!menuspeed.IsVisible) Focus();
        }

        #region Native WebWiev Player

        /// <summary>
        /// Pumps window messages until CoreWebView2InitializationCompleted sets WebReady. The
        /// calling UI handler does not return before then.
        /// </summary>
        private void Wait()
        {
            try
            {
                while (WebReady == false)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch
            {
            }
        }

        private bool WebReady = false;

        /// <summary>
        /// Marks key presses on the web view as handled.
        /// </summary>
        private void webView21_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks right-button presses on the web view as handled.
        /// </summary>
        private void webView21_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// After each page load, the page's context menu is blocked. For the player page, but not
        /// the blank page, it enters full-window mode, builds the quality menu from the page's
        /// hidden field, adds a nearly transparent full-page overlay, and 300 ms later hides the
        /// page's own control bar.
        /// </summary>
        private async void webView21_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            await webView21.CoreWebView2.ExecuteScriptAsync("window.addEventListener('contextmenu', window => {window.preventDefault();});");

            if (webView21.Source.AbsoluteUri != NavigatingURL)
            {
                webView21.CoreWebView2.ExecuteScriptAsync("player.enterFullWindow();");

                try
                {
                    await webView21.CoreWebView2.ExecuteScriptAsync("document.getElementsByClassName('hiddenQuality')[0].value").ContinueWith(x =>
                    {
                        if (x.IsFaulted == false)
                        {
                            string quality = x.Result;
                            // The result is JSON text: "360,720" comes back with quotes, splits
                            // into two parts, and the quotes are stripped below. "Auto" is added
                            // only when there is more than one quality, and the list is reversed
                            // so Auto comes first.
                            var ds = quality.Split(',').ToList();
                            if (ds.Count > 1)
                            {
                                ds.Add("Auto");
                            }
                            ds.Reverse();
                            Dispatcher.Invoke(() =>
                            {
                                var loop = ds.Count;
                                menuqualitys.Items.Clear();
                                foreach (var link in ds)
                                {
                                    MenuItem menuItem = new MenuItem();
                                    var link1 = link.Replace('"', ' ').Trim();
                                    menuItem.Header = link1;
                                    // Tags count from -n up to -1, so menu position i matches page
                                    // menu position i when MenuItem_Click_Quality uses :eq.
                                    menuItem.Tag = (-loop).ToString();
                                    var link2 = link1;
                                    loop--;
                                    menuItem.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                                    menuItem.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 28, 28));
                                    menuItem.IsCheckable = true;
                                    // Auto starts checked.
                                    if (link2 == "Auto")
                                    {
                                        menuItem.IsChecked = true;
                                    }
                                    menuItem.Click += MenuItem_Click_Quality;

                                    menuqualitys.Items.Add(menuItem);
                                }
                            });
                        }
                    });
                }
                catch (Exception ex)
                {

                }
            }

            // The overlay sits above the page at z-index 100 and covers it, so clicks reach the
            // overlay instead of the video element.
            await webView21.CoreWebView2.ExecuteScriptAsync("$('body').append('<div style=\"background-color: rgba(1, 1, 1, 0.01); position: fixed; bottom: 0; left: 0; position: fixed; right: 0; height: 100%; width: 100%; z-index:100; \"></div>');");

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += delegate (object sender1, EventArgs e1) {
                (sender1 as DispatcherTimer).Stop();
                webView21.CoreWebView2.ExecuteScriptAsync("document.getElementsByClassName('vjs-control-bar')[0].style.visibility='hidden';");
                                                                            };
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(300);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Ends Wait by setting WebReady, then navigates with the token. If the token has not
        /// arrived yet, the error is ignored and Initial_Loading_Of_Data navigates once it does.
        /// </summary>
        private void webView21_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            WebReady = true;
            try
            {
                webView21.CoreWebView2.Navigate(App.clientdetails.drmplayerurl + "?token=" + urls.data.token + "");
            }
            catch
            {

            }
        }

        private void webView21_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void webView21_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Creates one WebView2 environment with its user data in the temp folder and a disk cache
        /// size switch, shares it between both web views, echoes page messages back, and blocks the
        /// page context menu.
        /// </summary>
        private async void InitAsync()
        {
            var tempDir = System.IO.Path.GetTempPath();
            CoreWebView2EnvironmentOptions Oopts = new CoreWebView2EnvironmentOptions("--disk-cache-size=200");
            var webView2Environment = await CoreWebView2Environment.CreateAsync(null, tempDir, Oopts);
            webView21.Source = null;
            await webView21.EnsureCoreWebView2Async(webView2Environment);
            await IvsWebivew.EnsureCoreWebView2Async(webView2Environment);

            webView21.CoreWebView2.WebMessageReceived += UpdateAddressBar;
            await webView21.CoreWebView2.ExecuteScriptAsync("window.addEventListener('contextmenu', window => {window.preventDefault();});");
        }

        /// <summary>
        /// Sends each string message from the page straight back to it.
        /// </summary>
        private void UpdateAddressBar(object sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            string uri = args.TryGetWebMessageAsString();
            webView21.CoreWebView2.PostWebMessageAsString(uri);
        }
        #endregion Native WebWiev Player

        /// <summary>
        /// Drag seeking is enabled only between left-button down and up on the bar.
        /// </summary>
        private void Navigation_Bar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = true;
        }

        /// <summary>
        /// Releasing the left button ends drag seeking, so later mouse moves over the bar no longer
        /// change the position.
        /// </summary>
        private void Navigation_Bar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isDragging = false;
        }

        /// <summary>
        /// DRM forward skip: adds 10 s to the first video element's current time.
        /// </summary>
        private void forward_10_btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                webView21.CoreWebView2.ExecuteScriptAsync("document.querySelector('video').currentTime += 10;");
            });
        }

        /// <summary>
        /// DRM backward skip: clicks the page's own skip-back control.
        /// </summary>
        private void backward_10_btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                webView21.CoreWebView2.ExecuteScriptAsync("$('.skip-back').click();");
            });
        }

        private void Navigation_Bars_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void Navigation_Bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void IvsWebivew_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
