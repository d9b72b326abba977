/*
 * Validates a selected course item, resolves its playable URL and opens the right player window,
 * and it also opens the chat links, PDFs, test windows and subjective results that come from those
 * screens. Play_Video_Through_From_My_Folder leaves the resolved URL in Current_Playing_Video_URL
 * and then shows a LoadingBackgroundWorker. Its DoWork handler picks the stream-based or the
 * folder-based starter from the course content_type, and each starter marshals back to the UI
 * thread to open a modal player. Every player window routes its chat PDF and link events back to
 * openPDF_File and openWebLink_File, and Current_Open_Window tracks whichever modal child is open.
 * The test handlers encrypt a JSON payload into a web URL for Create_Test_Window, while the
 * subjective-result handlers keep subjective_Test_Model and video_token for the discussion-video
 * and checked-copy events that follow.
 */
using System;
using System.IO;
using System.Windows;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;
using WelneNia.Properties;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Web;
using System.Collections;
using System.Net;
using Newtonsoft.Json.Linq;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Dashboard_Window.xaml
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Checks the item in Current_Selected_folder and resolves its URL before any player opens.
        /// Each failing check shows a message and returns, so the loading window never appears. The
        /// resolved URL stays in Current_Playing_Video_URL, and the starters read it later.
        /// </summary>
        private void Play_Video_Through_From_My_Folder()
        {
            var Selected_Folder = Current_Selected_folder;
            // The stored file_url is the default, and the meta-info or YouTube branches below may
            // replace it.
            Current_Playing_Video_URL = Selected_Folder.file_url;

            // An item with live_status "2" returns here unless its video_type is "1" or "7", and
            // those two types go on to the checks below.
            if (Selected_Folder.live_status == "2" && (Selected_Folder.video_type != "1" && Selected_Folder.video_type != "7"))
            {
                MessageBox.Show("Live class has ended.", "Information", MessageBoxButton.OK);
                return;
            }

            // is_live is compared as a string, so any value other than "1", including null or
            // empty, counts as not live.
            bool isLive = Selected_Folder.is_live == "1";

            // long.Parse throws on an empty or non-numeric start_date, so this field must hold
            // Unix seconds even for items that end up playing.
            var StartDateTimeStamp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Selected_Folder.start_date));
            StartDateTimeStamp = StartDateTimeStamp.AddHours(5);
            StartDateTimeStamp = StartDateTimeStamp.AddMinutes(30);

            // The scheduled-start checks apply only to items that are not flagged live and whose
            // video_type is neither "1" nor "7".
            if (!isLive && (Selected_Folder.video_type != "1" && Selected_Folder.video_type != "7"))
            {
                // A start_date of "0" skips this block, so an item with no scheduled start goes
                // straight on to URL resolution.
                if (Selected_Folder.live_status == "0" && Selected_Folder.start_date != "0")
                {
                    var Diff = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Selected_Folder.start_date));

                    if (Diff < DateTimeOffset.Now)
                    {
                        MessageBox.Show("Live class has not yet started.", "", MessageBoxButton.OK);
                        return;
                    }
                    else
                    {
                        // live_on is used when it has text and start_date otherwise. Either one
                        // must parse as Unix seconds.
                        var diff_time = DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Selected_Folder.live_on) ? Selected_Folder.start_date : Selected_Folder.live_on));
                        // Worked example: a value of "0" gives 1970-01-01 00:00 UTC. After the 5 h
                        // 30 min shift it becomes 05:30, which formats as 01-Jan-1970 05:30 AM.
                        diff_time = diff_time.AddHours(5);
                        diff_time = diff_time.AddMinutes(30);

                        var datetime = diff_time.ToString("dd-MMM-yyyy hh:mm tt");

                        MessageBox.Show("Live class has not yet started. Will be live on " + datetime, "Information", MessageBoxButton.OK);
                        return;
                    }
                }
                else if (Selected_Folder.live_status == "2" && (Selected_Folder.video_type != "7" && Selected_Folder.video_type != "1"))
                {
                    MessageBox.Show("Live class has ended.", "Information", MessageBoxButton.OK);
                    return;
                }
            }
            // Types "5", "0" and "7" fetch their link from the server, and Resource_Meta_Info.link
            // then replaces the stored file_url.
            if (Selected_Folder.video_type == "5" || Selected_Folder.video_type == "0" || Selected_Folder.video_type == "7")
            {
                // This call runs synchronously in this method, before the loading window is shown.
                var recived = API_Manager.Get_Resource_Meta_Info(
                         Selected_Folder.id,
                         Selected_Folder.payload.course_id,
                         Selected_Folder.payload.tile_id,
                         "video"
                         );

                if (recived.status)
                {
                    // A successful response is expected to carry a Resource_Meta_Info. Any other
                    // data type makes datdd null here.
                    var datdd = recived.data as Resource_Meta_Info;

                    string vid_u = datdd.link;

                    Current_Playing_Video_URL = vid_u;
                }
                else
                {
                    // On failure the method always returns. With a connection present, only a
                    // message containing "logged" (compared after ToLower) is shown, and it also
                    // forces a log-out. Any other server message is dropped silently.
                    if (Helper.Check_Internet_Connection())
                    {
                        if (recived.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(recived.message, "", MessageBoxButton.OK);
                            Forced_Log_Out();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                    }

                    return;
                }
            }
            else if (Selected_Folder.video_type == "4" || Selected_Folder.video_type == "1")
            {
                if (!Current_Playing_Video_URL.Contains("youtube"))
                {
                    Current_Playing_Video_URL = "https://www.youtube.com/watch?v=" + Current_Playing_Video_URL;
                }
            }


            // This validity-window gate applies only to video_type "7", and only when the client
            // appid is one of the two listed values.
            if ((Selected_Folder.video_type == "7") && (App.clientdetails.appid == "427" || App.clientdetails.appid == "89"))
            {
                var dateTime = DateTime.Now;
                dateTime = dateTime.ToUniversalTime();

                // This is milliseconds since the Unix epoch in UTC, so it compares directly with
                // validity dates stored as Unix seconds times 1000.
                double MilliSeconds = (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

                if (Selected_Folder.with_validity == 1)
                {

                    // Both ends are inclusive. With start "100" and end "200", a time from 100000
                    // ms to 200000 ms passes and execution continues. Outside that range,
                    // with_validity_message is shown and playback stops.
                    if (MilliSeconds >= (long.Parse(Selected_Folder.validity_start_date) * 1000) && MilliSeconds <= (long.Parse(Selected_Folder.validity_end_date) * 1000))
                    {

                    }
                    else
                    {
                        MessageBox.Show(Selected_Folder.with_validity_message, "", MessageBoxButton.OK);
                        return;
                    }
                }
            }


            // Show, unlike the ShowDialog used for test marks, does not block this method. The
            // player itself opens from Video_Player_Stater_DoWork.
            LoadingBackgroundWorker Loading = new LoadingBackgroundWorker(null)
            {
                Owner = this
            };

            Loading.DoWork += Video_Player_Stater_DoWork;
            Loading.RunWorkerComplete += Video_Player_Stater_RunWorkerComplete;
            Loading.Show();
        }

        /// <summary>
        /// Nothing runs on completion, because opening the player, updating the labels and showing
        /// the error messages all happen inside DoWork.
        /// </summary>
        private void Video_Player_Stater_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Course content_type "0" routes to the starter that reads Current_Selected_Stream, and
        /// any other value routes to the folder starter. Both starters use Dispatcher.Invoke, so
        /// the worker thread waits until the player window closes.
        /// </summary>
        private void Video_Player_Stater_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Course_Details.course_detail.content_type == "0")
            {
                Start_Video_Player_Through_Background_Worker();
            }
            else
            {
                Start_Video_Player_Through_Folder_Background_Worker();
            }
        }

        /// <summary>
        /// Handles a player's On_saveLink_toDashBoard. It URL-decodes App.chat_message_Link_URL and
        /// shows the result modally in a Web_Link_Viewer owned by this window.
        /// </summary>
        private void openWebLink_File(object sender, EventArgs e)
        {
            string urlfforrrrr = System.Web.HttpUtility.UrlDecode(App.chat_message_Link_URL);

            if (urlfforrrrr.Contains("https#//"))
            {

                urlfforrrrr = urlfforrrrr.Replace("https#//", "https://");
             
            }

            var Book_Link = new Web_Link_Viewer("", urlfforrrrr,false)
            {
                Topmost = true,
                Owner = this
            };

            // Current_Open_Window holds the modal child only while ShowDialog runs and is reset to
            // null once it returns.
            Current_Open_Window = Book_Link;

            Book_Link.ShowDialog();

            Current_Open_Window = null;
        }

        /// <summary>
        /// Handles a player's On_savepdf_toDashBoard. It decodes App.chat_message_PDF_URL into
        /// PDF_Downloading_Link, shows a Loading_With_Progress window and downloads the file to
        /// Temp_PDF_File_Path. Progress and completion go to Client_DownloadProgressChanged and
        /// Client_DownloadFileCompleted.
        /// </summary>
        private void openPDF_File(object sender, EventArgs e)
        {
            string uurrll = App.chat_message_PDF_URL;


            PDF_Downloading_Link = System.Web.HttpUtility.UrlDecode(uurrll);

            // An empty or whitespace link after decoding stops here, before chat_Save_PDF is set
            // or the progress window appears.
            if (string.IsNullOrWhiteSpace(PDF_Downloading_Link))
            {
                MessageBox.Show("No PDF Data found.", "Information", MessageBoxButton.OK);
                return;
            }

            // chat_Save_PDF is set before the download begins, so it is already true when the
            // completion handler runs.
            chat_Save_PDF = true;

            PDF_Downloader_And_Displayer = new Loading_With_Progress();

            PDF_Downloader_And_Displayer.Owner = this;
            PDF_Downloader_And_Displayer.Topmost = true;
            PDF_Downloader_And_Displayer.Show();
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                // new Uri throws UriFormatException on a decoded link that is not an absolute URI.
                // DownloadFileAsync returns at once, and the work continues in the two handlers.
                client.DownloadFileAsync(new Uri(PDF_Downloading_Link), Temp_PDF_File_Path);
            }
        }

        /// <summary>
        /// Opens the player that fits Current_Selected_Stream, chosen by video_type and
        /// live_status. The whole body runs through Dispatcher.Invoke because it is called from the
        /// background worker yet creates windows.
        /// </summary>
        private void Start_Video_Player_Through_Background_Worker()
        {
            Dispatcher.Invoke(() =>
            {
                var Selectedi_Video = Current_Selected_Stream;
                string Video_URL = Selectedi_Video.file_url;
                // App.User_Name and App.User_ID are set from the profile before any branch opens a
                // window.
                App.User_Name = User_Profile_Details.name;
                App.User_ID = User_Profile_Details.id;

                // Type "9" opens join_url in a Web_Link_Viewer with no Owner set.
                // Video_Player_Error is reset to "" so that the error check at the end shows
                // nothing.
                if (Selectedi_Video.video_type == "9")
                {
                    Video_Player_Error = "";
                    var p = new Web_Link_Viewer("zoom meeting", Selectedi_Video.join_url,false)
                    {
                        Topmost = true
                    };

                    p.ShowDialog();
                }    
                else
                    if (Selectedi_Video.video_type == "1" && (Selectedi_Video.live_status == "2" || Selectedi_Video.live_status == "0"))
                {
                    if (!Video_URL.Contains("youtube"))
                    {
                        Video_URL = "https://www.youtube.com/watch?v=" + Video_URL;
                    }

                    var Video_Player = new YoutbeLive(Selectedi_Video.title, Video_URL, User_Profile_Details.mobile, this,
                                          false, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                                          Selectedi_Video.chat_node, Selectedi_Video.id, Selectedi_Video.payload.course_id,
                                          Selectedi_Video.is_chat_locked == "1", Selectedi_Video.is_drm, Selectedi_Video.vdc_id,
                                          null, null, Bottom_menu, null, Selectedi_Video.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };
                    // These two subscriptions send chat PDFs and links from the player back to
                    // this window's handlers.
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else
                    if ((Selectedi_Video.video_type == "4" && Selectedi_Video.live_status == "1"))
                {
                    if (!Video_URL.Contains("youtube"))
                    {
                        Video_URL = "https://www.youtube.com/watch?v=" + Video_URL;
                    }

                    var Video_Player = new YoutbeLive(Selectedi_Video.title, Video_URL, User_Profile_Details.mobile, this,
                        Selectedi_Video.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                        Selectedi_Video.chat_node, Selectedi_Video.id, Selectedi_Video.payload.course_id, Selectedi_Video.is_chat_locked == "1",
                        Selectedi_Video.is_drm, Selectedi_Video.vdc_id, null, null, Bottom_menu, null, Selectedi_Video.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else if ((Selectedi_Video.video_type == "11" && Selectedi_Video.live_status == "1") || (Selectedi_Video.video_type == "8" && Selectedi_Video.file_url != ""))
                {
                    var Video_Player = new IVSPlayer(Selectedi_Video.title, Video_URL, User_Profile_Details.mobile, this,
                         Selectedi_Video.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                         Selectedi_Video.chat_node, Selectedi_Video.id, Selectedi_Video.payload.course_id,
                         Selectedi_Video.is_chat_locked == "1", Selectedi_Video.is_drm, Selectedi_Video.vdc_id, (string)null, Selectedi_Video,
                         Bottom_menu, (Live_Video_Data_New)null, Selectedi_Video.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };

                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else
            {
                // All remaining cases use Video_Player. Unlike the other branches, it receives
                // Current_Playing_Video_URL and Course_Details.course_detail.id instead of
                // payload.course_id.
                var Video_Player = new Video_Player(Selectedi_Video.title, Current_Playing_Video_URL, User_Profile_Details.mobile, this,
                    Selectedi_Video.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                    Selectedi_Video.chat_node, Selectedi_Video.id, Course_Details.course_detail.id, Selectedi_Video.is_chat_locked == "1",
                    Selectedi_Video.is_drm, Selectedi_Video.vdc_id, Selectedi_Video.extra_params.vod_chat, Selectedi_Video, Bottom_menu, null, Selectedi_Video.payload.tile_id)
                {
                    Owner = this,
                    Topmost = true
                };

                Video_Player.On_savepdf_toDashBoard += openPDF_File;
                Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                Video_Player.Topmost = true;
                Video_Player.Owner = this;
                Current_Open_Window = Video_Player;
                // A type "1" item reaches this branch only when its live_status is neither "0" nor
                // "2". The chat panels are then collapsed and the chat column width set to 0.
                if (Selectedi_Video.video_type == "1")
                {
                    Video_Player.Chat_Area.Visibility = Visibility.Collapsed;
                    Video_Player.Grid_Column_Chat_Area.Width = new GridLength(0);
                    Video_Player.Chat_Main_Areas.Visibility = Visibility.Collapsed;
                    Video_Player.Chat_Main_Area.Visibility = Visibility.Collapsed;
                }
                Video_Player.ShowDialog();

                Current_Open_Window = null;

                // When no error was recorded, the loop looks for the Grid whose Tag matches the
                // item id and updates its time labels. Every child of Content_Holder must be a
                // Grid, because the foreach casts each one.
                if (string.IsNullOrWhiteSpace(Video_Player_Error))
                {
                    foreach (Grid child in book_Displayer.Content_Holder.Children)
                    {
                        if (child.Tag == Selectedi_Video.id)
                        {
                            var Data = child.Children[0] as Shop_Resource_Viewer;

                            // For an unlimited video, nothing is updated and the loop carries on
                            // without breaking.
                            if (!Video_Player.Is_Unlimited)
                            {
                                // The total viewed time is the sum of videoPlayseconds2 and
                                // videoPlayseconds. For example, 3000 plus 725 gives 3725 seconds,
                                // which shows as "1:02:05".
                                Data.tot_Vtime.Text = Get_Time_String_From_Seconds(
                                    float.Parse(Video_Player.videoPlayseconds2.ToString())
                                    + float.Parse(Video_Player.videoPlayseconds.ToString())
                                );

                                Data.rem_time.Text = Get_Time_String_From_Seconds(
                                    float.Parse(Video_Player.Video_Validity.ToString())
                                );
                                // The new validity is written back to the model, so the item
                                // carries the updated remaining_time from now on.
                                Selectedi_Video.remaining_time = Video_Player.Video_Validity.ToString();

                                break;
                            }
                        }
                    }
                }
            }

                // Video_Player_Error is a shared field, and any non-empty value counts as a
                // failure. The message depends on whether a connection exists, and this check runs
                // after whichever branch was taken.
                if (!string.IsNullOrWhiteSpace(Video_Player_Error))
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        MessageBox.Show("Unable to play video. Unable to get video data. Please try after sometime.", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                    }
                }
            });
        }

        /// <summary>
        /// Uses the same routing as the stream starter but reads Current_Selected_folder. It does
        /// not set App.User_Name or App.User_ID, its IVSPlayer gets Current_Playing_Video_URL and
        /// fewer arguments, and its Video_Player receives vod_chat as the last argument.
        /// </summary>
        private void Start_Video_Player_Through_Folder_Background_Worker()
        {
            Dispatcher.Invoke(() =>
            {
                var Selected_Folder = Current_Selected_folder;
                string Video_URL = Selected_Folder.file_url;

                // Video_Player_Error is cleared only on this path. Every other branch leaves
                // whatever value the player or earlier code set.
                if (Selected_Folder.video_type == "9")
                {
                    Video_Player_Error = "";
                    var p = new Web_Link_Viewer("zoom meeting", Selected_Folder.join_url,false)
                    {
                        Topmost = true
                    };

                    p.ShowDialog();
                }
                else
                    if (Selected_Folder.video_type == "1" && (Selected_Folder.live_status == "2" || Selected_Folder.live_status == "0"))
                {
                    if (!Video_URL.Contains("youtube"))
                    {
                        Video_URL = "https://www.youtube.com/watch?v=" + Video_URL;
                    }

                    var Video_Player = new YoutbeLive(Selected_Folder.title, Video_URL, User_Profile_Details.mobile, this,
                                          false, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                                          Selected_Folder.chat_node, Selected_Folder.id, Selected_Folder.payload.course_id,
                                          Selected_Folder.is_chat_locked == "1", Selected_Folder.is_drm, Selected_Folder.vdc_id,
                                          null, null, Bottom_menu, null, Selected_Folder.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else
                    if ((Selected_Folder.video_type == "4" && Selected_Folder.live_status == "1"))
                {
                    if (!Video_URL.Contains("youtube"))
                    {
                        Video_URL = "https://www.youtube.com/watch?v=" + Video_URL;
                    }

                    var Video_Player = new YoutbeLive(Selected_Folder.title, Video_URL, User_Profile_Details.mobile, this,
                        Selected_Folder.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                        Selected_Folder.chat_node, Selected_Folder.id, Selected_Folder.payload.course_id, Selected_Folder.is_chat_locked == "1",
                        Selected_Folder.is_drm, Selected_Folder.vdc_id, null, null, Bottom_menu, null, Selected_Folder.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else if ((Selected_Folder.video_type == "11" && Selected_Folder.live_status == "1") || (Selected_Folder.video_type == "8" && Selected_Folder.file_url != ""))
                {
                    // For types "8" and "11", Play_Video_Through_From_My_Folder changes nothing,
                    // so Current_Playing_Video_URL still equals this item's file_url.
                    var Video_Player = new IVSPlayer(Selected_Folder.title, Current_Playing_Video_URL, User_Profile_Details.mobile, this,
                         Selected_Folder.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                         Selected_Folder.chat_node, Selected_Folder.id, Selected_Folder.payload.course_id,
                         Selected_Folder.is_chat_locked == "1", Selected_Folder.is_drm, Selected_Folder.vdc_id, (string)null, Selected_Folder,
                         Bottom_menu, Selected_Folder.payload.tile_id)
                    {
                        Owner = this,
                        Topmost = true
                    };
                    Video_Player.On_savepdf_toDashBoard += openPDF_File;
                    Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                    Current_Open_Window = Video_Player;
                    Video_Player.ShowDialog();
                    Current_Open_Window = null;
                }
                else
            {
                // The argument order here differs from the stream starter. The null cast to
                // Live_Video_Data_New selects which constructor overload is used.
                var Video_Player = new Video_Player(Selected_Folder.title, Current_Playing_Video_URL, User_Profile_Details.mobile, this,
               Selected_Folder.is_live == "1", User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
               Selected_Folder.chat_node, Selected_Folder.id, Course_Details.course_detail.id,
               Selected_Folder.is_chat_locked == "1", Selected_Folder.is_drm, Selected_Folder.vdc_id, Selected_Folder,
               Bottom_menu, (Live_Video_Data_New)null, Selected_Folder.payload.tile_id, Selected_Folder.extra_params.vod_chat)
                {
                    Owner = this,
                    Topmost = true
                };

                Video_Player.On_savepdf_toDashBoard += openPDF_File;
                Video_Player.On_saveLink_toDashBoard += openWebLink_File;

                Video_Player.Topmost = true;
                Video_Player.Owner = this;
                Current_Open_Window = Video_Player;

                // The chat panels are hidden for type "1" here exactly as in the stream starter.
                if (Selected_Folder.video_type == "1")
                {
                    Video_Player.Chat_Area.Visibility = Visibility.Collapsed;
                    Video_Player.Grid_Column_Chat_Area.Width = new GridLength(0);
                    Video_Player.Chat_Main_Areas.Visibility = Visibility.Collapsed;
                    Video_Player.Chat_Main_Area.Visibility = Visibility.Collapsed;
                }
                Video_Player.ShowDialog();

                Current_Open_Window = null;

                // The labels are updated for the matching folder item only when no player error
                // was recorded.
                if (string.IsNullOrWhiteSpace(Video_Player_Error))
                {
                    foreach (Grid child in book_Displayer.Content_Holder.Children)
                    {
                        if (child.Tag == Selected_Folder.id)
                        {
                            var Data = child.Children[0] as Shop_Resource_Viewer;

                            // An unlimited video leaves both labels unchanged, and the loop
                            // continues without breaking.
                            if (!Video_Player.Is_Unlimited)
                            {
                                Data.tot_Vtime.Text = Get_Time_String_From_Seconds(
                                  float.Parse(Video_Player.videoPlayseconds2.ToString())
                                  + float.Parse(Video_Player.videoPlayseconds.ToString())
                              );

                                Data.rem_time.Text = Get_Time_String_From_Seconds(
                                    float.Parse(Video_Player.Video_Validity.ToString())
                                );

                                // The folder model keeps the remaining validity that the player
                                // reports.
                                Selected_Folder.remaining_time = Video_Player.Video_Validity.ToString();

                                break;
                            }
                        }
                    }
                }
            }

                // A non-empty Video_Player_Error shows a generic failure message when a connection
                // exists, and a connection-lost message otherwise.
                if (!string.IsNullOrWhiteSpace(Video_Player_Error))
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        MessageBox.Show("Unable to play video. Unable to get video data. Please try after sometime.", "", MessageBoxButton.OK);
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                    }
                }
            });
        }

        /// <summary>
        /// Formats seconds as H:MM:SS, folding whole days into the hours so the hours are not
        /// capped at 23. For example, 90061 seconds is 1 day 1:01:01, which prints as "25:01:01".
        /// Fractions of a second are not shown.
        /// </summary>
        private string Get_Time_String_From_Seconds(float Time)
        {
            TimeSpan time = TimeSpan.FromSeconds(Time);
            return string.Format("{0}:{1:D2}:{2:D2}", (time.Hours + (time.Days * 24)), time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Marshals the forced log-out onto the UI thread, so this event can be raised from any
        /// thread.
        /// </summary>
        private void Video_Player_End_session_ClickOnLiveClassTab(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                Forced_Log_Out();
            });
        }

        /// <summary>
        /// Builds the answer-sheet upload window for the current stream's test. A blank lang
        /// becomes "1" and a blank state becomes "0", and first_attempt is always "1". The JSON is
        /// encrypted with AES_ENCRYPT_FOR_PAYMENT and passed as the data query value.
        /// </summary>
        private void Subjective_Test_Series_Controls_View_Rank(object sender, EventArgs e)
        {
            var Selected_Video = Current_Selected_Stream;

            string json_data = JsonConvert.SerializeObject(new Hashtable()
            {
                {"jwt",Settings.Default.CST_ID},
                {"user_id",User_Profile_Details.id},
                {"course_id",Course_Details.course_detail.id},
                {"test_id",Selected_Video.id},
                {"lang",string.IsNullOrWhiteSpace(Selected_Video.lang_used)?"1":Selected_Video.lang_used},
                {"state",string.IsNullOrWhiteSpace(Selected_Video.state)?"0":Selected_Video.state},
                {"test_type",Selected_Video.test_type},
                {"first_attempt","1"}
            });

            string enc = Crypt.Crypto.AES_ENCRYPT_FOR_PAYMENT(json_data);

            string URL = API_Manager.BASE_WEB_URL + "web/liveTest/upload_answersheet_test_window?data=" + enc;

            var Test_Window = new Create_Test_Window(URL)
            {
                Topmost = true
            };

            // The dashboard drops Topmost while the modal test window is open. Afterwards it is
            // set to true whatever it was before.
            Topmost = false;
            Test_Window.Owner = this;
            Test_Window.ShowDialog();
            Topmost = true;
        }

        /// <summary>
        /// The current UTC time in milliseconds is compared with result_date in seconds times 1000.
        /// With result_date "1000", results are fetched only once the time is past 1000000 ms.
        /// Until then, the release time is shown with the 5 h 30 min shift.
        /// </summary>
        private void Subjective_Test_Series_Controls_Test_Marks(object sender, EventArgs e)
        {
            var Selected_Video = Current_Selected_Stream;

            var dateTime = DateTime.Now;
            dateTime = dateTime.ToUniversalTime();

            double MilliSeconds = (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            if (MilliSeconds > (long.Parse(Selected_Video.result_date) * 1000))
            {
                LoadingBackgroundWorker Background_worker = new LoadingBackgroundWorker(null)
                {
                    Owner = this
                };

                Background_worker.DoWork += Subjective_test_marks_DoWork;
                Background_worker.RunWorkerComplete += Subjective_test_marks_RunWorkerComplete;
                Background_worker.ShowDialog();
            }
            else
            {
                var StartDateTimeStamp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Selected_Video.result_date));
                StartDateTimeStamp = StartDateTimeStamp.AddHours(5);
                StartDateTimeStamp = StartDateTimeStamp.AddMinutes(30);
                MessageBox.Show("Result will be available on " + StartDateTimeStamp.ToString("dd MMM,yyyy hh:mm tt"), "Information");
            }
        }

        /// <summary>
        /// The test is identified by the shared field TestId, not by the selected item, so TestId
        /// must be set before this worker runs.
        /// </summary>
        private void Subjective_test_marks_DoWork(object sender, DoWorkEventArgs e)
        {
            var recived = API_Manager.Subjective_Result_api(
                    TestId,
                    User_Profile_Details.id
                );

            e.Result = recived;
        }

        /// <summary>
        /// The result is stored in subjective_Test_Model before status is checked, so a failed
        /// response still replaces the model that the result-window events read.
        /// </summary>
        private void Subjective_test_marks_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            var API_Response = e.Result as API_Response;
            var data_result = API_Response.data as Subjective_test_Model;
            subjective_Test_Model = data_result;

            if (API_Response.status)
            {
                // discussion_video may be null. When reading its id throws, video_token is
                // cleared, so no earlier test's token is used.
                try
                {
                    video_token = data_result.discussion_video.id;

                }
                catch
                {
                    video_token = null;
                }

                // The window's two events lead to the discussion-video and checked-copy handlers
                // below, which both read the model stored above.
                var result_window = new Subjective_Result_Window(data_result);
                result_window.Discussion_Video_event += Subjective_Result_Window_Discussion_Video_event;
                result_window.Checked_Copy_event += Subjective_Result_Window_Checked_Copy_event;
                result_window.Topmost = true;
                result_window.Owner = this;
                Current_Open_Window = result_window;
                result_window.ShowDialog();
                Current_Open_Window = null;
            }
        }

        /// <summary>
        /// The folder variant reads Current_Selected_folder and shares the same worker and
        /// completion handlers with the stream variant.
        /// </summary>
        private void Subjective_Test_Series_Controls_Test_Marks_Folder(object sender, EventArgs e)
        {
            var Selected_Video = Current_Selected_folder;

            var dateTime = DateTime.Now;
            dateTime = dateTime.ToUniversalTime();

            double MilliSeconds = (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

            if (MilliSeconds > (long.Parse(Selected_Video.result_date) * 1000))
            {
                LoadingBackgroundWorker Background_worker = new LoadingBackgroundWorker(null)
                {
                    Owner = this
                };

                Background_worker.DoWork += Subjective_test_marks_DoWork;
                Background_worker.RunWorkerComplete += Subjective_test_marks_RunWorkerComplete;
                Background_worker.ShowDialog();
            }
            else
            {
                var StartDateTimeStamp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Selected_Video.result_date));
                StartDateTimeStamp = StartDateTimeStamp.AddHours(5);
                StartDateTimeStamp = StartDateTimeStamp.AddMinutes(30);
                MessageBox.Show("Result will be available on " + StartDateTimeStamp.ToString("dd MMM,yyyy hh:mm tt"), "Information");
            }
        }

        /// <summary>
        /// Uses the last fetched subjective_Test_Model. Its solutions URL gets "#toolbar=0"
        /// appended, so "a.pdf" becomes "a.pdf#toolbar=0", and it opens modally in a
        /// Web_Link_Viewer with true as the third argument.
        /// </summary>
        private void Subjective_Result_Window_Checked_Copy_event(object sender, EventArgs e)
        {
            var Selected_Video = subjective_Test_Model;

            if (!string.IsNullOrEmpty(Selected_Video.solutions))
            {
                var cheked_Copy_Data = new Web_Link_Viewer(Selected_Video.test_series_name, Selected_Video.solutions + "#toolbar=0",true)
                {
                    Topmost = true,
                    Owner = this
                };
                Current_Open_Window = cheked_Copy_Data;
                cheked_Copy_Data.ShowDialog();
                Current_Open_Window = null;
            }
            else
            {
                MessageBox.Show("Checked Copy not Found", "Information");
            }

        }

        /// <summary>
        /// A null video_token means the last result had no discussion video id. Otherwise
        /// Subjective_Video_api is called synchronously, but only a successful status continues,
        /// and a failed status shows nothing.
        /// </summary>
        private void Subjective_Result_Window_Discussion_Video_event(object sender, EventArgs e)
        {
            if (video_token == null)
            {
                MessageBox.Show("File Not Found.", " Information");
                return;
            }
            else
            {
                var recived = API_Manager.Subjective_Video_api(TestId, User_Profile_Details.id, video_token);

                if (recived.status)
                {
                    var recived_data = recived.data as subjective_video_data;
                    var vedeo_data = recived_data.video;

                    // The decision to play uses the stored model's discussion_video, not the data
                    // returned by the call above.
                    if (subjective_Test_Model.discussion_video != null)
                    {
                        if (!string.IsNullOrEmpty(subjective_Test_Model.discussion_video.file_url))
                        {
                            // The discussion file_url is always treated as a bare YouTube id and
                            // prefixed. It plays, without chat, as the test being viewed (TestId)
                            // of its course.
                            Current_Playing_Video_URL = "https://www.youtube.com/watch?v=" + subjective_Test_Model.discussion_video.file_url;

                            // The player gets no chat node, an unlocked chat, the test id as its
                            // content id and Test_Course_ID as its course.
                            var Video_Player = new YoutbeLive(subjective_Test_Model.test_series_name, Current_Playing_Video_URL, User_Profile_Details.mobile, this,
                   false, User_Profile_Details.mobile, User_Profile_Details.name, User_Profile_Details.id,
                   null, TestId, Test_Course_ID,
                   false, null, null,
                   null, null, Bottom_menu, null, null)
                            {
                                Owner = this,
                                Topmost = true
                            };
                            Video_Player.On_savepdf_toDashBoard += openPDF_File;
                            Video_Player.On_saveLink_toDashBoard += openWebLink_File;
                            Current_Open_Window = Video_Player;
                            Video_Player.ShowDialog();
                            Current_Open_Window = null;
                        }
                        else
                        {
                            MessageBox.Show("Video not Found.", "Information");
                        }
                    }
                    else
                    {
                        MessageBox.Show("File not Found.", "Information");
                    }
                }
            }

        }


        /// <summary>
        /// Opens the result window for the current stream's test, using the same payload as the
        /// subjective rank view with first_attempt "1".
        /// </summary>
        private void Test_Series_Controls_View_Rank(object sender, EventArgs e)
        {
            var Selected_Video = Current_Selected_Stream;

            string json_data = JsonConvert.SerializeObject(new Hashtable()
            {
                {"jwt",Settings.Default.CST_ID},
                {"user_id",User_Profile_Details.id},
                {"course_id",Course_Details.course_detail.id},
                {"test_id",Selected_Video.id},
                {"lang",string.IsNullOrWhiteSpace(Selected_Video.lang_used)?"1":Selected_Video.lang_used},
                {"state",string.IsNullOrWhiteSpace(Selected_Video.state)?"0":Selected_Video.state},
                {"test_type",Selected_Video.test_type},
                {"first_attempt","1"}
            });

            string enc = Crypt.Crypto.AES_ENCRYPT_FOR_PAYMENT(json_data);

            string URL = API_Manager.BASE_WEB_URL + "web/LiveTest/result_window?data=" + enc;

            var Test_Window = new Create_Test_Window(URL)
            {
                Topmost = true
            };

            Topmost = false;
            Test_Window.Owner = this;
            Test_Window.ShowDialog();
            Topmost = true;
        }

        /// <summary>
        /// This is the folder variant of the rank view. It reads Current_Selected_folder but still
        /// takes course_id from Course_Details.
        /// </summary>
        private void Test_Series_Folder_Controls_View_Rank(object sender, EventArgs e)
        {
            var Selected_Video = Current_Selected_folder;

            string json_data = JsonConvert.SerializeObject(new Hashtable()
            {
                {"jwt",Settings.Default.CST_ID},
                {"user_id",User_Profile_Details.id},
                {"course_id",Course_Details.course_detail.id},
                {"test_id",Selected_Video.id},
                {"lang",string.IsNullOrWhiteSpace(Selected_Video.lang_used)?"1":Selected_Video.lang_used},
                {"state",string.IsNullOrWhiteSpace(Selected_Video.state)?"0":Selected_Video.state},
                {"test_type",Selected_Video.test_type},
                {"first_attempt","1"}
            });

            string enc = Crypt.Crypto.AES_ENCRYPT_FOR_PAYMENT(json_data);

            string URL = API_Manager.BASE_WEB_URL + "web/LiveTest/result_window?data=" + enc;

            var Test_Window = new Create_Test_Window(URL)
            {
                Topmost = true
            };

            Topmost = false;
            Test_Window.Owner = this;
            Test_Window.ShowDialog();
            Topmost = true;
        }

        /// <summary>
        /// first_attempt is "1" only when state is exactly "". Every other path leaves it at "0". A
        /// non-empty or null state also causes end_date to be parsed, and, if that date has not
        /// passed, is_reattempt as well, so both fields must be numeric.
        /// </summary>
        private void Test_Series_Controls_Attempt_Now(object sender, EventArgs e)
        {
            var selected_Stream = Current_Selected_Stream;

            string firt_attempt = "0";

            if (selected_Stream.state == "")
            {
                firt_attempt = "1";
            }
            else if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(selected_Stream.end_date))
            {
                firt_attempt = "0";
            }
            else if (int.Parse(selected_Stream.is_reattempt) > 0)
            {
                firt_attempt = "0";
            }

            // Unlike the rank payloads, this one also carries the client appid.
            string json_data = JsonConvert.SerializeObject(new Hashtable()
            {
                {"jwt",Settings.Default.CST_ID},
                {"user_id",User_Profile_Details.id},
                {"course_id",Course_Details.course_detail.id},
                {"test_id",selected_Stream.id},
                {"lang",string.IsNullOrWhiteSpace(selected_Stream.lang_used)?"1":selected_Stream.lang_used},
                {"state",string.IsNullOrWhiteSpace(selected_Stream.state)?"0":selected_Stream.state},
                {"test_type",selected_Stream.test_type},
                {"first_attempt",firt_attempt},
                {"appid",App.clientdetails.appid}
            });

            string enc = Crypt.Crypto.AES_ENCRYPT_FOR_PAYMENT(json_data);

            string URL = API_Manager.BASE_WEB_URL + "web/LiveTest/attempt_now_window?data=" + enc;

            // Passing true as the second argument goes with the test_Refresh subscription below.
            // The window raises that event to Create_Test_Window_test_Refresh.
            var Test_Window = new Create_Test_Window(URL, true);

            Test_Window.test_Refresh += Create_Test_Window_test_Refresh;
            Test_Window.Topmost = true;

            Topmost = false;
            Test_Window.Owner = this;
            Test_Window.ShowDialog();
            Topmost = true;

            // When the test window reports that a refresh is needed, the local state becomes "1".
            // The next attempt then sends state "1" with first_attempt "0".
            if (Test_Window.Refresh_Needed)
            {
                selected_Stream.state = "1";
            }
        }

        /// <summary>
        /// This is the folder variant of Attempt Now and applies the same first_attempt rules to
        /// Current_Selected_folder.
        /// </summary>
        private void Test_Series_Folder_Controls_Attempt_Now(object sender, EventArgs e)
        {
            var selected_Stream = Current_Selected_folder;

            string firt_attempt = "0";

            if (selected_Stream.state == "")
            {
                firt_attempt = "1";
            }
            else if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(selected_Stream.end_date))
            {
                firt_attempt = "0";
            }
            else if (int.Parse(selected_Stream.is_reattempt) > 0)
            {
                firt_attempt = "0";
            }

            string json_data = JsonConvert.SerializeObject(new Hashtable()
            {
                {"jwt",Settings.Default.CST_ID},
                {"user_id",User_Profile_Details.id},
                {"course_id",Course_Details.course_detail.id},
                {"test_id",selected_Stream.id},
                {"lang",string.IsNullOrWhiteSpace(selected_Stream.lang_used)?"1":selected_Stream.lang_used},
                {"state",string.IsNullOrWhiteSpace(selected_Stream.state)?"0":selected_Stream.state},
                {"test_type",selected_Stream.test_type},
                {"first_attempt",firt_attempt},
                {"appid",App.clientdetails.appid}
            });

            string enc = Crypt.Crypto.AES_ENCRYPT_FOR_PAYMENT(json_data);

            string URL = API_Manager.BASE_WEB_URL + "web/LiveTest/attempt_now_window?data=" + enc;

            var Test_Window = new Create_Test_Window(URL, true);

            Test_Window.test_Refresh += Create_Test_Window_test_Refresh;
            Test_Window.Topmost = true;

            Topmost = false;
            Test_Window.Owner = this;
            Test_Window.ShowDialog();
            Topmost = true;

            // Marks the folder item's state as "1" locally when the test window asks for a
            // refresh.
            if (Test_Window.Refresh_Needed)
            {
                selected_Stream.state = "1";
            }
        }
    }
}
