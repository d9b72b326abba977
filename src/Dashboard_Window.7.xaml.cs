/*
 * Loads live classes a page at a time and opens the chosen one in a player window, and builds the
 * Home view with its course-type tiles. Each fetched page is merged into Live_Videos_List and
 * shown in a new Resource_List_Viewer, whose Load_More_Data event pulls further pages until
 * Live_Loading_Completed is set. A click on an entry stores it in Recent_Live_Video_Data and
 * checks its status and times. It then starts a LoadingBackgroundWorker whose work picks a window
 * by video_type and live_status. The Shop handler checks two API calls, then starts a worker that
 * applies the master content and settings (cached or fetched) and builds one tile per course type.
 * Tile clicks switch Selected_Course_Type and either open a course directly or reload the filtered
 * course list.
 */
#pragma warning disable CS0162, CS4014

using Emoji.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WelneNia.Models;
using WelneNia.Partial_View;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Cursors = System.Windows.Input.Cursors;
using Grid = System.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;
using Panel = System.Windows.Controls.Panel;
using WinForms = System.Windows.Forms;

namespace WelneNia
{
	public partial class Dashboard_Window : Window
    {


        #region all Main Functions  

        /// <summary>
        /// Fetches one page of live videos and shows the whole accumulated list. It runs as a
        /// worker DoWork, and Resource_List_Viewer_Load_More_Data also calls it directly with null
        /// arguments. The request runs on the calling thread; all list and UI changes are
        /// marshalled through Dispatcher.Invoke.
        /// </summary>
        private void Get_Live_Videos_List_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            // The counter advances before the request, so each call asks for the next page; a
            // counter at 2 requests page 3.
            Live_Video_Page++;

            API_Response Live_Video_Responce = API_Manager.Get_Live_Videos(Live_Video_Page, Current_Live_Video_Type);

            Dispatcher.Invoke(new Action(() =>
            {
                try
                {

                    // A failed response takes one of three paths. A message containing "logged"
                    // forces a logout. Any other failure while online counts as an empty page. No
                    // connection shows a notice. Each return here leaves the whole lambda, so the
                    // filter buttons at the end are not shown on those paths.
                    if (!Live_Video_Responce.status)
                    {
                        if (Helper.Check_Internet_Connection())
                        {
                            // The match is case-insensitive because the message is lowered first,
                            // so "Logged out" and "not LOGGED in" both force a logout.
                            if (Live_Video_Responce.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(Live_Video_Responce.message, "");
                                Forced_Log_Out();
                                return;
                            }
                            else
                            {
                                // An empty page lets the merge below run unchanged, and the end
                                // test then marks loading as complete, so no more pages are
                                // requested.
                                Live_Video_Responce.data = new List<Live_Video_Data_New>();
                            }
                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                            return;
                        }
                    }

                    // The first page's list becomes Live_Videos_List itself. Later pages are
                    // appended item by item, so the viewer always receives every item fetched so
                    // far.
                    if (Live_Videos_List.Count <= 0)
                    {
                        Live_Videos_List = Live_Video_Responce.data as List<Live_Video_Data_New>;
                    }
                    else
                    {
                        (Live_Video_Responce.data as List<Live_Video_Data_New>).ForEach(x =>
                        {
                            Live_Videos_List.Add(x);
                        });
                    }
                    // Paging ends on an empty page or on a page shorter than the server's limit.
                    // With limit 20, a page of 12 items sets Live_Loading_Completed. A page of
                    // exactly 20 leaves it false, so the next Load_More_Data fetches another page.
                    if ((Live_Video_Responce.data as List<Live_Video_Data_New>).Count == 0 || Live_Video_Responce.limit > (Live_Video_Responce.data as List<Live_Video_Data_New>).Count)
                    {
                        Live_Loading_Completed = true;
                    }
                    // Each page builds a fresh Resource_List_Viewer over the full list and hands
                    // it to Add_And_Manage_Window_and_Tile. This nested Invoke already runs on the
                    // UI thread, so it executes inline, as does the one that sets Tag.
                    Dispatcher.Invoke(new Action(() =>
                    {

                        Resource_List_Viewer Resource_List_Viewer = new Resource_List_Viewer(Live_Videos_List);
                        Resource_List_Viewer.Resource_Click += Resource_List_Viewer_Resource_Click;
                        Resource_List_Viewer.Load_More_Data += Resource_List_Viewer_Load_More_Data;

                        Dispatcher.Invoke(new Action(() =>
                        {
                            // The viewer is tagged with the current page heading text.
                            Resource_List_Viewer.Tag = Page_Heading.Text;
                        }));
                        Add_And_Manage_Window_and_Tile(Resource_List_Viewer);

                    }));

                }
                catch (Exception ex)
                {
                    // Any exception inside the block is caught and dropped, and the live filter
                    // buttons below are still shown.
                    ex.ToString();
                }
                // Hides the other top filters and shows the three live-state buttons.
                Hide_Top_Filters();
                Live_Videos.Visibility = Visibility.Visible;
                Upcoming_Videos.Visibility = Visibility.Visible;
                Completed_Videos.Visibility = Visibility.Visible;

            }));
        }

        /// <summary>
        /// Triggered by the viewer when more rows are wanted. It fetches synchronously on the
        /// caller's thread and does nothing once the last page has been seen.
        /// </summary>
        private void Resource_List_Viewer_Load_More_Data(object sender, EventArgs e)
        {
            if (!Live_Loading_Completed)
            {
                Get_Live_Videos_List_From_API_DoWork(null, null);
            }
        }

        /// <summary>
        /// Decides whether the clicked live class may open, then hands off to a worker that opens
        /// the player. Every blocked case shows a message and returns before the worker is created.
        /// </summary>
        private void Resource_List_Viewer_Resource_Click(object sender, EventArgs e)
        {

            if (sender != null && sender is Resource_List_Viewer)
            {
                Resource_List_Viewer Resource_List_Viewer = sender as Resource_List_Viewer;
                Recent_Live_Video_Data = Resource_List_Viewer.Resource_Data as Live_Video_Data_New;
                // start_date is Unix seconds held as a string. long.Parse throws if it is not
                // numeric; a missing start_date counts as 0, so a class without one is "not yet
                // started" at status "0" and skips the start check when live. The +5:30 shift
                // changes the clock time but leaves the offset at +00:00, so ToString prints the
                // shifted time. For example, 0 becomes 01-Jan-1970 05:30 AM.
                var ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Recent_Live_Video_Data.start_date ?? "0")).AddHours(5).AddMinutes(30);
                // Only the exact string "1" counts as live; null or any other value is treated as
                // not live.
                bool isLive = Recent_Live_Video_Data.is_live == "1" ? true : false;
                // A live_status of "2" ends the flow for every video_type except "1" and "7",
                // whether or not is_live is set.
                if (Recent_Live_Video_Data.live_status == "2" && Recent_Live_Video_Data.video_type != "1" && Recent_Live_Video_Data.video_type != "7")
                {
                    MessageBox.Show("Live class has ended.", "Information");
                    return;
                }
                // For a class not marked live, types other than "1" and "7" with live_status "0"
                // get a not-started message.
                if (!isLive)
                {
                    if (Recent_Live_Video_Data.video_type != "1" && Recent_Live_Video_Data.video_type != "7")
                    {
                        if (Recent_Live_Video_Data.live_status == "0")
                        {
                            // The unshifted start instant is compared with the local clock;
                            // DateTime.Now converts to a DateTimeOffset with the local offset. A
                            // start already earlier than now gets the short message with no time.
                            // A later start gets the message with the shifted time below.
                            if (DateTimeOffset.FromUnixTimeSeconds(long.Parse(Recent_Live_Video_Data.start_date ?? "0")) < DateTime.Now)
                            {
                                MessageBox.Show("Live class has not yet started.", "");
                                return;
                            }
                            string message = $"Live class has not yet started. Will be live on ";

                            // live_on is preferred when it is not blank, otherwise start_date is
                            // used. If both are blank, long.Parse throws.
                            ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Recent_Live_Video_Data.live_on) ? Recent_Live_Video_Data.start_date : Recent_Live_Video_Data.live_on)).AddHours(5).AddMinutes(30);
                            MessageBox.Show(message + ist.ToString("dd-MMM-yyyy hh:mm tt"), "Information");
                            return;
                        }
                        else if (Recent_Live_Video_Data.live_status == "2" && Recent_Live_Video_Data.video_type != "7" && Recent_Live_Video_Data.video_type != "1")
                        {
                            MessageBox.Show("Live class has ended.", "Information");
                            return;
                        }
                    }
                }

                // For a live class with status "1", the start is moved forward by 5 hours and then
                // 30 minutes and compared with App.Server_Time. For start_date 3600, the compared
                // instant is 06:30 UTC on 01-Jan-1970, and a server time before that blocks
                // playback.
                if (isLive)
                {
                    if (Recent_Live_Video_Data.live_status == "1" && Recent_Live_Video_Data.start_date != null)
                    {
                        ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Recent_Live_Video_Data.start_date)).AddHours(5);
                        if (ist.AddMinutes(30) > App.Server_Time)
                        {
                            string message = $"Live class has not yet started. Will be live on ";

                            ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Recent_Live_Video_Data.live_on) ? Recent_Live_Video_Data.start_date : Recent_Live_Video_Data.live_on)).AddHours(5).AddMinutes(30);
                            MessageBox.Show(message + ist.ToString("dd-MMM-yyyy hh:mm tt"), "Information");
                            return;
                        }
                    }
                }

                // Playback goes through a LoadingBackgroundWorker owned by this window. Its DoWork
                // opens the player, and its completion handler does nothing.
                LoadingBackgroundWorker Live_lock_down = new LoadingBackgroundWorker() { Owner = this };
                Live_lock_down.DoWork += new DoWorkEventHandler(Play_Live_Video_DoWork);
                Live_lock_down.RunWorkerComplete += new RunWorkerCompletedEventHandler(Play_Live_Video_RunWorkerComplete);
                Live_lock_down.Show();

            }
        }

        private void Play_Live_Video_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The worker's work only calls Play_Youtube_Live_Video, which marshals everything onto the
        /// UI thread.
        /// </summary>
        private void Play_Live_Video_DoWork(object sender, DoWorkEventArgs e)
        {
            Play_Youtube_Live_Video();


        }

        /// <summary>
        /// Chooses and opens the window for Recent_Live_Video_Data. All of it, including the
        /// meta-info request and each ShowDialog, runs inside one Dispatcher.Invoke, so the UI
        /// thread waits on them. Before branching, it copies the profile name and id into App.
        /// </summary>
        private void Play_Youtube_Live_Video()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                string url = Recent_Live_Video_Data.file_url;
                App.User_Name = User_Profile_Details.name;
                App.User_ID = User_Profile_Details.id;
                // video_type "9" opens join_url in a topmost Web_Link_Viewer and skips every later
                // branch.
                if (Recent_Live_Video_Data.video_type == "9")
                {
                    new Web_Link_Viewer("zoom meeting", Recent_Live_Video_Data.join_url, false) { Topmost = true }.ShowDialog();
                    return;
                }
                // Repeats the not-started check from the click handler, since this path can also
                // be reached after those checks ran.
                if (Recent_Live_Video_Data.live_status == "0" && Recent_Live_Video_Data.video_type != "1" && Recent_Live_Video_Data.video_type != "7")
                {
                    if (Recent_Live_Video_Data.live_status == "0")
                    {
                        if (DateTimeOffset.FromUnixTimeSeconds(long.Parse(Recent_Live_Video_Data.start_date ?? "0")) < DateTime.Now)
                        {
                            MessageBox.Show("Live class has not yet started.", "");
                            return;
                        }
                        string message = $"Live class has not yet started. Will be live on ";

                        var ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Recent_Live_Video_Data.live_on) ? Recent_Live_Video_Data.start_date : Recent_Live_Video_Data.live_on)).AddHours(5).AddMinutes(30);
                        MessageBox.Show(message + ist.ToString("dd-MMM-yyyy hh:mm tt"), "Information");
                        return;
                    }
                    else if (Recent_Live_Video_Data.live_status == "2" && Recent_Live_Video_Data.video_type != "7" && Recent_Live_Video_Data.video_type != "1")
                    {
                        MessageBox.Show("Live class has ended.", "Information");
                        return;
                    }
                }
                // Types "5", "0" and "7" replace file_url with the link from
                // Get_Resource_Meta_Info, requested with id, course id, tile id and "video". On
                // failure no player opens: a "logged" message forces a logout, other online
                // failures return silently, and offline shows a notice.
                if (Recent_Live_Video_Data.video_type == "5" || Recent_Live_Video_Data.video_type == "0" || Recent_Live_Video_Data.video_type == "7")
                {
                    API_Response API_Response = API_Manager.Get_Resource_Meta_Info(Recent_Live_Video_Data.id, Recent_Live_Video_Data.payload.course_id, Recent_Live_Video_Data.payload.tile_id, "video");

                    if (API_Response.status)
                    {
                        url = (API_Response.data as Resource_Meta_Info).link;
                    }
                    else
                    {
                        if (Helper.Check_Internet_Connection())
                        {
                            if (API_Response.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(API_Response.message, "");
                                Forced_Log_Out();
                            }
                            return;
                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                            return;
                        }
                    }
                }
                else if (Recent_Live_Video_Data.video_type == "4" || Recent_Live_Video_Data.video_type == "1")
                {
                    // Types "4" and "1" with status "0" stop with the not-started message.
                    // Otherwise, a file_url without "youtube" is treated as a bare video id, so
                    // "abc123" is appended to the YouTube watch prefix.
                    if (Recent_Live_Video_Data.live_status == "0")
                    {
                        if (DateTimeOffset.FromUnixTimeSeconds(long.Parse(Recent_Live_Video_Data.start_date ?? "0")) < DateTime.Now)
                        {
                            MessageBox.Show("Live class has not yet started.", "");
                            return;
                        }
                        string message = $"Live class has not yet started. Will be live on ";

                        var ist = DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Recent_Live_Video_Data.live_on) ? Recent_Live_Video_Data.start_date : Recent_Live_Video_Data.live_on)).AddHours(5).AddMinutes(30);
                        MessageBox.Show(message + ist.ToString("dd-MMM-yyyy hh:mm tt"), "Information");
                        return;
                    }
                    else if (!url.Contains("youtube"))
                    {
                        url = "https://www.youtube.com/watch?v=" + url;
                    }
                }

                // Is_Live is passed to every player; it is true for live_status "1" or video_type
                // "4", whatever is_live says.
                bool Is_Live = false;
                if ((Recent_Live_Video_Data.live_status == "1") || (Recent_Live_Video_Data.video_type == "4"))
                {
                    Is_Live = true;
                }
                else
                {
                    Is_Live = false;
                }

                // Type "1" with status "2" or "0" opens YoutbeLive.
                if (Recent_Live_Video_Data.video_type == "1")
                {
                    if (Recent_Live_Video_Data.live_status == "2" || Recent_Live_Video_Data.live_status == "0")
                    {
                        // All four player windows take the same argument list, with the mobile
                        // number passed twice. Current_Open_Window points at the player only while
                        // its modal dialog is open. The save events route PDFs and links back to
                        // openPDF_File and openWebLink_File.
                        YoutbeLive Video_Player = new YoutbeLive(Recent_Live_Video_Data.title, url, User_Profile_Details.mobile, this, Is_Live, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id, Recent_Live_Video_Data.chat_node, Recent_Live_Video_Data.id, Recent_Live_Video_Data.payload.course_id, Recent_Live_Video_Data.is_chat_locked == "1", Recent_Live_Video_Data.is_drm, Recent_Live_Video_Data.vdc_id,null, null, Bottom_menu, Recent_Live_Video_Data, Recent_Live_Video_Data.payload.tile_id) { Owner = this, Topmost = true };
                        Video_Player.On_savepdf_toDashBoard += openPDF_File;
                        Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                        Current_Open_Window = Video_Player;
                        Video_Player.ShowDialog();
                        Current_Open_Window = null;
                        return;
                    }

                }
                // Type "4" with status "1" also opens YoutbeLive.
                if (Recent_Live_Video_Data.video_type == "4" && Recent_Live_Video_Data.live_status == "1")
                {
                    YoutbeLive Video_Player = new YoutbeLive(Recent_Live_Video_Data.title, url, User_Profile_Details.mobile, this, Is_Live, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id, Recent_Live_Video_Data.chat_node, Recent_Live_Video_Data.id, Recent_Live_Video_Data.payload.course_id, Recent_Live_Video_Data.is_chat_locked == "1", Recent_Live_Video_Data.is_drm, Recent_Live_Video_Data.vdc_id, null, null, Bottom_menu, Recent_Live_Video_Data, Recent_Live_Video_Data.payload.tile_id) { Owner = this, Topmost = true};
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                    return;
                }
                // IVSPlayer opens for type "11" with status "1", or type "8" with any file_url
                // other than "". A null file_url also passes that test.
                if((Recent_Live_Video_Data.video_type == "11" && Recent_Live_Video_Data.live_status == "1")||(Recent_Live_Video_Data.video_type == "8" && Recent_Live_Video_Data.file_url != ""))
                {
                    IVSPlayer Video_Player = new IVSPlayer(Recent_Live_Video_Data.title, url, User_Profile_Details.mobile, this, Is_Live, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id, Recent_Live_Video_Data.chat_node, Recent_Live_Video_Data.id, Recent_Live_Video_Data.payload.course_id, Recent_Live_Video_Data.is_chat_locked == "1", Recent_Live_Video_Data.is_drm,  Recent_Live_Video_Data.vdc_id, null, null, Bottom_menu, Recent_Live_Video_Data, Recent_Live_Video_Data.payload.tile_id){ Owner = this, Topmost = true};
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                    return;
                }
                else
                {
                    // Every other combination falls back to Video_Player.
                    Video_Player Video_Player = new Video_Player(Recent_Live_Video_Data.title, url, User_Profile_Details.mobile, this, Is_Live, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id, Recent_Live_Video_Data.chat_node, Recent_Live_Video_Data.id, Recent_Live_Video_Data.payload.course_id, Recent_Live_Video_Data.is_chat_locked == "1", Recent_Live_Video_Data.is_drm, Recent_Live_Video_Data.vdc_id, null, null, Bottom_menu, Recent_Live_Video_Data, Recent_Live_Video_Data.payload.tile_id) { Owner = this, Topmost = true };
                    Current_Open_Window = Video_Player;

                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    // A type "1" item that reaches this fallback gets its chat panels collapsed
                    // and the chat column set to width 0.
                    if (Recent_Live_Video_Data.video_type == "1")
                    {
                        Video_Player.Chat_Area.Visibility = Visibility.Collapsed;
                        Video_Player.Grid_Column_Chat_Area.Width = new GridLength(0);
                        Video_Player.Chat_Main_Areas.Visibility = Visibility.Collapsed;
                        Video_Player.Chat_Main_Area.Visibility = Visibility.Collapsed;
                    }
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;

                }



                // Only the fallback player reaches this, because the other branches return. A
                // non-blank Video_Player_Error left after the dialog closes shows a playback or
                // connection message.
                if (!string.IsNullOrWhiteSpace(Video_Player_Error))
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        MessageBox.Show("Unable to play video. Unable to get video data. Please try after sometime.", "");
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                    }
                }
            }));

        }

        #endregion

        #region all Shop Tile

        /// <summary>
        /// Switches the dashboard to the Home/Shop view. It clears the open views and tiles, resets
        /// Current_Layer to 0, checks the web-data and master-content calls, and then starts the
        /// home loader worker.
        /// </summary>
        private void Grid_Shop_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shop_Course_Search.Visibility = Visibility.Visible;
            // The back button is decided from the window count before Display_Windows is cleared a
            // few steps below; zero or one window hides it.
            if (Display_Windows.Count == 1 || Display_Windows.Count == 0)
            {
                Back_Button.Visibility = Visibility.Hidden;
            }
            else
            {
                Back_Button.Visibility = Visibility.Visible;
            }

            Reset_Menu_Color();
            Shop.Is_Selected = true;

            Reset_pdf_UI();
            Page_Heading.Text = "Home";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            // Forces a garbage collection right after the cleared views and tiles are released.
            GC.Collect();

            Current_Layer = 0;

            Grid_Shop_Clicked = true;

            API_Response Categories_Responce = new API_Response() { status = false };
            API_Response Categories_Responce1 = new API_Response() { status = false };
            bool Logged_Out = false;
            // Both requests run inside Dispatcher.Invoke on the UI thread, so they complete
            // synchronously before the code below continues.
            Dispatcher.Invoke(new Action(() =>
            {
                Categories_Responce1 = API_Manager.Get_web_data_Content();
                Categories_Responce = API_Manager.Get_Master_Hit_Content();
                // A failure of either call while online, without "logged" in either message, falls
                // through, and the home loader still starts.
                if (!Categories_Responce1.status || !Categories_Responce.status)
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        if (Categories_Responce1.message.ToLower().Contains("logged") || Categories_Responce.message.ToLower().Contains("logged"))
                        {
                            // Shows whichever message mentions "logged", preferring the web-data
                            // one.
                            MessageBox.Show(Categories_Responce1.message.ToLower().Contains("logged") ? Categories_Responce1.message : Categories_Responce.message, "");
                            Forced_Log_Out();
                            // return leaves only this lambda; Logged_Out keeps the home loader
                            // below from starting.
                            Logged_Out = true;
                            return;
                        }
                    }
                    else
                    {
                        // An offline application stays quiet about the lost connection. The
                        // home loader below still starts and shows the cached home, if any.
                        if (!App.Offline_Application)
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                        }
                        return;
                    }
                }
            }));
            if (Logged_Out)
            {
                return;
            }

            // After the loader is shown, the security message is hidden and the tile row collapses
            // to height 0. Display_Shop_Tiles later sets it to 40 when tiles exist.
            try
            {
                LoadingBackgroundWorker Load_Dashboard_Book_List_DoWork = new LoadingBackgroundWorker() { Owner = this };
                Load_Dashboard_Book_List_DoWork.DoWork += new DoWorkEventHandler(Load_Dashboards_Home_DoWork);
                Load_Dashboard_Book_List_DoWork.RunWorkerComplete += new RunWorkerCompletedEventHandler(Load_Dashboards_Home_RunWorkerComplete);
                Load_Dashboard_Book_List_DoWork.Show();


                Security_Message_Area.Visibility = Visibility.Hidden;
                Grid_Row_Tiles_Area.Height = new GridLength(0);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Deselects all five side-menu entries and hides the shop filter column, so a caller can
        /// then mark just one as selected.
        /// </summary>
        private void Reset_Menu_Color()
        {
            My_Library.Is_Selected = false;
            Shop.Is_Selected = false;
            Live_Classes.Is_Selected = false;
            Live_Test.Is_Selected = false;
            Grid_Chat.Is_Selected = false;

            Hide_Shop_Filter();
        }

        private void Hide_Shop_Filter()
        {
            Shop_Filter_Grod_Row.Width = new System.Windows.GridLength(0);
            Filter_Button.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The filter column is 50 wide, and the button is collapsed when Bottom_menu.filter is
        /// "0". Bottom_menu must already be set by the home loader.
        /// </summary>
        private void Show_Shop_Filter()
        {
            Shop_Filter_Grod_Row.Width = new System.Windows.GridLength(50);
            if (Bottom_menu.filter == "0")
            {
                Filter_Button.Visibility = Visibility.Collapsed;
            }
            else
            {
                Filter_Button.Visibility = Visibility.Visible;
            }
        }
        private void Load_Dashboards_Home_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Loads the master content from App.Cache_Management when present, otherwise from the API.
        /// The web-data call runs on every pass to set BASE_WEB_URL. In staging, "webstaging/" is
        /// appended directly after the domain; otherwise a single "/" is added.
        /// </summary>
        private void Load_Dashboards_Home_DoWork(object sender, DoWorkEventArgs e)
        {

            API_Response Categories_Responce = new API_Response() { status = false };
            API_Response API_Response1 = new API_Response { status = false };
            if (App.Cache_Management.Master_Hit_Content_Data == null)
            {


                Categories_Responce = API_Manager.Get_Master_Hit_Content();
                Master_web_data X = API_Manager.Get_web_data_Content().data as Master_web_data;
                if (App.Staging == true)
                {
                    API_Manager.BASE_WEB_URL = X.domain + @"webstaging/";
                }
                else
                {
                    API_Manager.BASE_WEB_URL = X.domain + @"/";
                }
            }
            else
            {
                Categories_Responce.status = true;
                Categories_Responce.data = App.Cache_Management.Master_Hit_Content_Data;
                Master_web_data X = API_Manager.Get_web_data_Content().data as Master_web_data;
                if (App.Staging == true)
                {
                    API_Manager.BASE_WEB_URL = X.domain + @"webstaging/";
                }
                else
                {
                    API_Manager.BASE_WEB_URL = X.domain + @"/";
                }
            }
            // Everything that touches controls or the settings fields below runs through
            // Dispatcher.Invoke.
            Dispatcher.Invoke(new Action(() =>
            {

                // On a failed master-content response, no tiles or settings are applied. Only a
                // logout or an offline notice can follow.
                if (!Categories_Responce.status)
                {

                    if (Helper.Check_Internet_Connection())
                    {
                        if (Categories_Responce.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(Categories_Responce.message, "");
                            Forced_Log_Out();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                    }

                    return;
                }

                if (Categories_Responce.data != null)
                {
                    Master_Hit_Content_Data D = Categories_Responce.data as Master_Hit_Content_Data;
                    // The cache is filled only on the first successful load; later loads reuse
                    // that object as-is.
                    if (App.Cache_Management.Master_Hit_Content_Data == null)
                    {
                        App.Cache_Management.Master_Hit_Content_Data = D;
                    }

                    // These category lists are read later by tile clicks and by the preference and
                    // exam combo boxes.
                    Main_Categories = D.master_cat;
                    All_Categories = D.all_cat;
                    All_Course_Types = D.course_type_master;

                    // Settings fan out here into Bottom_menu, Left_menu and App-wide flags.
                    // Show_Shop_Filter and every player constructor read Bottom_menu after this
                    // point.
                    settings = D.settings;
                    Bottom_menu = settings.bottom;
                    App.IsLayoutHorizontal = Bottom_menu.layout_type;
                    App.Downloads = Bottom_menu.downloads;
                    Left_menu = settings.left_menu;
                    App.isPinEnable = Left_menu.chat_pin_unpin;
                    App.isDeleteButtonEnable = settings.left_menu.course_delete;
                    App.isSubjectLayoutGrid = settings.left_menu.gridview_subject;
                    App.in_app_pdf_download = Left_menu.in_app_downloads;
                    // Each flag equal to "0" collapses its element. Only live_test has a branch
                    // that shows its element again, and that branch is skipped when appid is
                    // "540".
                    if (Bottom_menu.create_test == "0")
                    {
                        Grid_Create_Test.Visibility = Visibility.Collapsed;
                    }
                    if (Bottom_menu.batch_course == "0")
                    {
                        Batch_Cources.Visibility = Visibility.Collapsed;
                    }
                    if (Bottom_menu.filter == "0")
                    {
                        Filter_Button.Visibility = Visibility.Collapsed;
                    }
                    if (Bottom_menu.live_test == "0")
                    {
                        Live_Test.Visibility = Visibility.Collapsed;
                        live_test_row.Height = new GridLength(0);
                    }
                    if (Bottom_menu.live_test == "1" && App.clientdetails.appid != "540")
                    {
                        live_test_row.Height = new GridLength(130);
                        Live_Test.Visibility = Visibility.Visible;
                    }
                    if (Bottom_menu.is_free_course == "0")
                    {
                        Free_Cources.Visibility = Visibility.Collapsed;
                    }
                    if (Bottom_menu.is_paid_course == "0")
                    {
                        Paid_Cources.Visibility = Visibility.Collapsed;
                    }

                    // appid "535" skips the tiles, the preference combo and the filter setup
                    // below. An offline application skips only the tiles.
                    if (App.clientdetails.appid != "535")
                    {
                        // Defaults to the first course type, or null when none exist.
                        Selected_Course_Type = All_Course_Types.FirstOrDefault();
                        var M_Main_Categories = Main_Categories.ToList();
                        if (!App.Offline_Application)
                        {
                            Display_Shop_Tiles();
                        }
                        Load_Prefrence_Combo_Box(M_Main_Categories);
                    }

                }
                else
                {
                    MessageBox.Show(Categories_Responce.message, "");
                    return;
                }

                // The first main category drives the filter combos. Its app_hide "1" hides
                // preferences and then looks for its top-level entry (parent_id "0") in
                // All_Categories. The first match decides: app_hide "1" there also hides both exam
                // combos. The loop stops at that match either way.
                if (App.clientdetails.appid != "535")
                {
                    Hide_Top_Filters();
                    Shop_Course_Search.Visibility = Visibility.Visible;
                    Exams_combo_box.Visibility = Visibility.Visible;
                    Prefrences_combo_box.Visibility = Visibility.Visible;
                    Exam_Type_combo_box.Visibility = Visibility.Visible;

                    var Current_Main_Categories = Main_Categories.FirstOrDefault();
                    if (Current_Main_Categories.app_hide == "1")
                    {
                        Prefrences_combo_box.Visibility = Visibility.Collapsed;
                        foreach (var item in All_Categories)
                        {
                            if (item.master_id == Current_Main_Categories.id && item.parent_id == "0")
                            {
                                if (item.app_hide == "1")
                                {
                                    Exam_Type_combo_box.Visibility = Visibility.Collapsed;
                                    Exams_combo_box.Visibility = Visibility.Collapsed;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Rebuilds the course-type tile row, one styled button per CourseTypeMaster held in Tag.
        /// Only counts are compared, so with 3 types and 3 existing children nothing is rebuilt
        /// even if the children differ.
        /// </summary>
        private void Display_Shop_Tiles()
        {
            if (All_Course_Types.Count == Tiles_Area.Children.Count)
            {
                return;
            }
            Tiles_Area.Children.Clear();
            Page_Heading.Text = "Home";
            if (All_Course_Types.Count != 0)
            {
                foreach (var Course_Type in All_Course_Types)
                {
                    // The Shop_Tile_Button field is overwritten on each pass and is left holding
                    // the last tile built.
                    Shop_Tile_Button = new System.Windows.Controls.Button();
                    Shop_Tile_Button.Tag = Course_Type;

                    Shop_Tile_Button.Content = Course_Type.name;
                    Shop_Tile_Button.Cursor = System.Windows.Input.Cursors.Hand;
                    Shop_Tile_Button.Style = FindResource("Tile_Button_Style") as Style;
                    Shop_Tile_Button.Click += new RoutedEventHandler(Shop_Tile_Button_Click);
                    Tiles_Area.Children.Add(Shop_Tile_Button);
                }
            }

            // The tile row is 40 high when any tile exists, otherwise 0.
            Grid_Row_Tiles_Area.Height = Tiles_Area.Children.Count > 0 ? new GridLength(40) : new GridLength(0);
        }

        /// <summary>
        /// Handles a click on a tile Button, or a direct call with a CourseTypeMaster as sender.
        /// Both paths set App.Cat_Type, switch Selected_Course_Type when it changed, and point the
        /// preference combo at the tile's master category.
        /// </summary>
        private void Shop_Tile_Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (sender is Button)
                {
                    Reset_Tile();
                    Button Tile_Button = sender as Button;
                    CourseTypeMaster Tile_type = Tile_Button.Tag as CourseTypeMaster;
                    App.Cat_Type = Tile_type.cat_type;
                    // FindIndex returns -1 when no main category matches, and the combo then falls
                    // back to index 0.
                    int index = Main_Categories.FindIndex(s => s.id == Tile_type.master_category_id);

                    // This compares references, so clicking the already-selected tile skips
                    // reloading but still updates the combo and border.
                    if (Selected_Course_Type != (sender as Button).Tag)
                    {
                        Selected_Course_Type = Tile_Button.Tag as CourseTypeMaster;
                        book_List_Viewer = null;
                        // View types "5", "4" and "2", or "0" with a course_id other than "0",
                        // open that course directly. The early return skips the combo and border
                        // updates.
                        if (Selected_Course_Type.view_type == "5" || Selected_Course_Type.view_type == "4" || Selected_Course_Type.view_type == "2")
                        {
                            Get_direct_course_details(Selected_Course_Type.course_id);
                            return;
                        }
                        if(Selected_Course_Type.view_type == "0"&&Selected_Course_Type.course_id!="0")
                        {
                            Get_direct_course_details(Selected_Course_Type.course_id);
                            return;
                        }
               
                        else
                        {
                            // Any other type clears the filter selection, marks the book list for
                            // refresh and reloads the courses with filters.
                            Shop_Filters?.Reset_Filter_Selection();
                            Is_Shop_Book_Refreshing_Needed = true;
                            Get_Course_List_With_Filters();
                            
                        }
                    }

                    if (index == -1)
                    {
                        Prefrences_combo_box.SelectedIndex = 0;
                    }
                    else
                    {
                        Prefrences_combo_box.SelectedIndex = index;
                    }

                    // After Reset_Tile, the clicked tile alone gets a zero border.
                    Tile_Button.BorderThickness = new Thickness(0);
                }
                else
                {
                    Reset_Tile();
                    CourseTypeMaster Combo_type = sender as CourseTypeMaster;
                    App.Cat_Type = Combo_type.cat_type;

                    int index = Main_Categories.FindIndex(s => s.id == Combo_type.master_category_id);

                    if (Selected_Course_Type != (sender as CourseTypeMaster))
                    {
                        Selected_Course_Type = Combo_type;

                        book_List_Viewer = null;
                        Shop_Filters?.Reset_Filter_Selection();
                        Is_Shop_Book_Refreshing_Needed = true;
                        Get_Course_List_With_Filters();
                    }

                    if (index == -1)
                    {
                        Prefrences_combo_box.SelectedIndex = 0;
                    }
                    else
                    {
                        Prefrences_combo_box.SelectedIndex = index;
                    }

                    // In the CourseTypeMaster path, a border of 1 goes on the button held in
                    // Shop_Tile_Button, and only when some course type shares the master category.
                    foreach (var item in All_Course_Types)
                    {
                        if (item.master_category_id == Combo_type.master_category_id)
                        {
                            Shop_Tile_Button.BorderThickness = new Thickness(1);
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
