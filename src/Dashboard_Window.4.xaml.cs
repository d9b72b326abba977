/*
 * Handles the dashboard's course actions: refreshing after a test window, downloading and viewing
 * subjective test PDFs and answer keys, opening test result pages, and building the tile bar for a
 * purchased or unpurchased course. Shared window fields carry state between steps.
 * Current_Selected_Stream and Current_Selected_folder pick the item acted on, Current_Layer,
 * Selected_Tile, isSubjectTopicSkip and firsttime decide what a tile click does, and
 * NewPdfDataList, is_Folder_Click and Is_New_Window decide which displayer is shown. Background
 * workers run the network calls. UI changes made from those threads are marshalled through
 * Dispatcher.Invoke.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;
using WelneNia.Properties;
using MessageBox = WelneNia.Custom_Message_Box;
using Path = System.IO.Path;

namespace WelneNia
{
    public partial class Dashboard_Window : Window
    {
        private void Create_Test_Window_test_Refresh(object sender, EventArgs e)
        {
            // The cache is cleared and then saved locally before navigating, and a second cache
            // clear runs after the navigation handlers at the end.
            App.Cache_Management.Clear_Cache();
            App.Cache_Management.Save_Data_To_Local();

            Shop_Course_Search.Visibility = Visibility.Hidden;

            // The app id picks the landing view. The mouse-down handlers are called directly with
            // null sender and args, so they must not depend on either (the Shop branch passes the
            // Shop element as sender).
            if (App.clientdetails.appid == "531")
            {
                Grid_My_Library_MouseDown(null, null);
            }
            else if (App.clientdetails.appid == "535")
            {
                Grid_Live_Classes_MouseDown(null, null);
                try
                {
                    // The worker is shown non-modally with Show, so the security message and tiles
                    // row below are hidden right away, before the home data finishes loading. Any
                    // exception from creating the worker is swallowed.
                    var w = new LoadingBackgroundWorker(null) { Owner = this };
                    w.DoWork += Load_Dashboards_Home_DoWork;
                    w.RunWorkerComplete += Load_Dashboards_Home_RunWorkerComplete;
                    w.Show();

                    Security_Message_Area.Visibility = Visibility.Hidden;
                    Grid_Row_Tiles_Area.Height = new GridLength(0);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                Grid_Shop_MouseDown(Shop, null);
            }


            App.Cache_Management.ClearCacheData();
        }

        private void Subjective_Test_Series_Controls_Attempt_Now(object sender, EventArgs e)
        {
            // The selected stream item supplies both the download URL (its question field) and the
            // default file name in the save dialog.
            var CURR = Current_Selected_Stream;

            subjective_test_link = CURR.question;
            SaveFileDialog saveFileDialog2 = new SaveFileDialog();
            saveFileDialog2.Filter = "PDF File|*.pdf;";
            saveFileDialog2.FileName = CURR.title;

            // The download starts only if the user confirms a path. Cancelling the dialog leaves
            // subjective_test_link updated but downloads nothing.
            if (saveFileDialog2.ShowDialog() == true)
            {
                // PdfDownloader_DoWork reads the download URL and target path from these window
                // fields, so both must be set before the worker starts.
                pdf_saving_location = saveFileDialog2.FileName;
                var background_PDF_Downloader = new LoadingBackgroundWorker(null);
                background_PDF_Downloader.DoWork += PdfDownloader_DoWork;
                background_PDF_Downloader.RunWorkerComplete += PdfDownloader_RunWorkerComplete;
                // ShowDialog keeps the loading window modal, so the dashboard cannot start another
                // download until this one completes.
                background_PDF_Downloader.ShowDialog();
            }
        }

        private void PdfDownloader_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed download (e.Error set) reports the failure instead of the success message.
            if (e.Error != null)
            {
                MessageBox.Show("Unable to download the file.", "Information");
                return;
            }
            MessageBox.Show("File Saved Successfully.", "Information");
        }

        private void PdfDownloader_DoWork(object sender, DoWorkEventArgs e)
        {
            // DownloadFile is synchronous and blocks the worker thread until the whole file is
            // written to pdf_saving_location. An existing file at that path is overwritten.
            using (WebClient Client = new WebClient())
            {
                Client.DownloadFile(subjective_test_link, pdf_saving_location);
            }
        }

        private void Subjective_Test_Series_Controls_View_Answers(object sender, EventArgs e)
        {

            var CURR = Current_Selected_Stream;

            // result_date is in Unix seconds, so it is scaled by 1000 to compare with the current
            // UTC time in milliseconds. For example, a result_date of "100" becomes 100000 ms, and
            // answers open only once more than 100000 ms have passed since the epoch. A
            // non-numeric result_date makes long.Parse throw.
            if (DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds > (long.Parse(CURR.result_date) * 1000))
            {
                // An empty answers string means there is no answer file yet. A null value is not
                // equal to "" and so takes the viewer branch.
                if (CURR.answers != "")
                {
                    // Appending #toolbar=0 asks the PDF viewer to hide its toolbar. The false
                    // argument is passed in the same position that elsewhere carries the item's
                    // download permission.
                    Web_Link_Viewer Web_Viewer = new Web_Link_Viewer(CURR.title, CURR.answers + "#toolbar=0", false)
                    {
                        Topmost = true
                    };
                    Web_Viewer.Owner = this;
                    // Current_Open_Window points at the viewer only while the modal dialog is
                    // open, and it is reset once ShowDialog returns.
                    Current_Open_Window = Web_Viewer;
                    Web_Viewer.ShowDialog();
                    Current_Open_Window = null;
                }
                else
                {
                    MessageBox.Show("File Not Found", "Information");
                }
            }
            else
            {
                // The unlock time is shown by converting result_date from Unix seconds and adding
                // a fixed offset of 5 hours 30 minutes before formatting as day, month, year and
                // 12-hour time.
                MessageBox.Show("Answer key will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(CURR.result_date)).AddHours(5.0).AddMinutes(30.0).ToString("dd MMM,yyyy hh:mm tt"), "Information");
            }
        }
        private void Subjective_Test_Series_Controls_View_Answers_Folder(object sender, EventArgs e)
        {

            // Works the same way as the stream version above, but reads the answer link and
            // result_date from the selected folder item.
            var CURR = Current_Selected_folder;

            if (DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds > (long.Parse(CURR.result_date) * 1000))
            {
                if (CURR.answers != "")
                {
                    Web_Link_Viewer Web_Viewer = new Web_Link_Viewer(CURR.title, CURR.answers + "#toolbar=0", false)
                    {
                        Topmost = true
                    };
                    Web_Viewer.Owner = this;
                    Current_Open_Window = Web_Viewer;
                    Web_Viewer.ShowDialog();
                    Current_Open_Window = null;
                }
                else
                {
                    MessageBox.Show("File Not Found", "Infromation");
                }
            }
            else
            {
                MessageBox.Show("This Answer will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(CURR.result_date)).AddHours(5.0).AddMinutes(30.0).ToString("dd MMM,yyyy hh:mm tt"), "Information");
            }
        }

        private void Test_Series_Controls_View_Answers(object sender, EventArgs e)
        {
            var CURR = Current_Selected_Stream;

            // Only an empty state marks a first attempt ("1"). Any non-empty state ends as "0",
            // but the parses still run. A non-numeric end_date throws, and so does a non-numeric
            // is_reattempt when server time is not yet past end_date.
            string Is_First_Attempt = "0";
            if (CURR.state == "")
            {
                Is_First_Attempt = "1";
            }
            else
            {
                // Server time is used instead of the local clock, so a changed PC clock does not
                // affect whether the test window has ended.
                if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(CURR.end_date))
                {
                    Is_First_Attempt = "0"; //Not a first Attempt
                }
                else
                {
                    if (int.Parse(CURR.is_reattempt) > 0)
                    {
                        Is_First_Attempt = "0"; //Not a first Attempt
                    }
                }
            }

            // The parameters are serialized to JSON, encrypted with
            // Crypto.AES_ENCRYPT_FOR_PAYMENT, and appended as the data query value of the result
            // page URL. Blank lang_used defaults to "1" and blank state defaults to "0".
            string Intent_Data = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(new System.Collections.Hashtable()
            {
                { "jwt", Settings.Default.CST_ID},
                { "user_id", User_Profile_Details.id},
                { "course_id", Course_Details.course_detail.id},
                { "test_id", CURR.id},
                { "lang", string.IsNullOrWhiteSpace( CURR.lang_used ) ? "1" : CURR.lang_used},
                { "state", string.IsNullOrWhiteSpace( CURR.state ) ? "0" : CURR.state},
                { "test_type", CURR.test_type },
                { "first_attempt", Is_First_Attempt },
            }));

            var Test_Wnd = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/LiveTest/learn_result_window?data=" + Intent_Data)
            {
                Topmost = true,
            };

            // The dashboard drops Topmost while the result window is modal so the two do not
            // compete for the top. It is restored to true after ShowDialog returns.
            this.Topmost = false;
            Test_Wnd.Owner = this;
            Test_Wnd.ShowDialog();
            this.Topmost = true;
        }

        private void Test_Series_Folder_Controls_View_Answers(object sender, EventArgs e)
        {
            // Builds the same encrypted result-page request as Test_Series_Controls_View_Answers,
            // using the selected folder item in place of the selected stream item.
            var CURR = Current_Selected_folder;

            string Is_First_Attempt = "0";
            if (CURR.state == "")
            {
                Is_First_Attempt = "1";
            }
            else
            {
                if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(CURR.end_date))
                {
                    Is_First_Attempt = "0"; //Not a first Attempt
                }
                else
                {
                    if (int.Parse(CURR.is_reattempt) > 0)
                    {
                        Is_First_Attempt = "0"; //Not a first Attempt
                    }
                }
            }

            string Intent_Data = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(new System.Collections.Hashtable()
            {
                { "jwt", Settings.Default.CST_ID},
                { "user_id", User_Profile_Details.id},
                { "course_id", Course_Details.course_detail.id},
                { "test_id", CURR.id},
                { "lang", string.IsNullOrWhiteSpace( CURR.lang_used ) ? "1" : CURR.lang_used},
                { "state", string.IsNullOrWhiteSpace( CURR.state ) ? "0" : CURR.state},
                { "test_type", CURR.test_type },
                { "first_attempt", Is_First_Attempt },
            }));

            var Test_Wnd = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/LiveTest/learn_result_window?data=" + Intent_Data)
            {
                Topmost = true,
            };

            this.Topmost = false;
            Test_Wnd.Owner = this;
            Test_Wnd.ShowDialog();
            this.Topmost = true;
        }

        private void Change_Layer_Data_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            // API_Calling_Place is set to 2 before the fetch. Load_pdf_data_after_getting later
            // copies this value into the new displayer's Page_Loaded_Type.
            API_Calling_Place = 2;

            // Fetches master data for the current layer and the selected topic and subject.
            // Convert_Course_Master_Sub_Data_To_Respective_Type is then expected to sort the
            // response into the matching field.
            Hit_Get_Course_Master_Data_API(Current_Layer, Selected_Topic_ID, Selected_Subject_ID);

            // Below layer 3 the tile bar is cleared and its row collapsed to height 0. This runs
            // through the Dispatcher because DoWork runs off the UI thread.
            if (Current_Layer != 3)
            {
                //Content Hide
                this.Dispatcher.Invoke(() =>
                {
                    Tiles_Area.Children.Clear();
                    Grid_Row_Tiles_Area.Height = new GridLength(0);
                });
            }

            Load_Data_To_UI_After_Getting_Shop_Courses();
        }

        private void Convert_pdf_data(API_Response res)
        {
            try
            {
                // The response data is turned into text and parsed as a PDF list. Any parse
                // failure leaves NewPdfDataList null, and Load_pdf_data_after_getting then falls
                // back to a clone of book_Displayer1.
                NewPdfDataList = JsonConvert.DeserializeObject<List<NewPdfData>>(res.data.ToString());
            }
            catch
            {
                NewPdfDataList = null;
            }
        }

        /// <summary>
        /// The response can hold one of several shapes, tried in this order: course master data,
        /// FAQ list, batch course list, overview, folder data. Each try rejects a shape by checking
        /// fields the others lack. A looser shape placed earlier would wrongly accept another
        /// shape's data, so keep the order and the checks together. If every try fails, a field
        /// that a failed try deserialized keeps that value (an empty [] leaves the FAQ and batch
        /// lists empty) and the others keep their earlier values.
        /// </summary>
        private void Convert_Course_Master_Sub_Data_To_Respective_Type(API_Response res)
        {
            try
            {
                // res.data is serialized back to JSON text so that each try below can deserialize
                // the same payload into a different type.
                Course_Master_Data = JsonConvert.DeserializeObject<Course_Master_Data>(JsonConvert.SerializeObject(res.data));
                if (Course_Master_Data.layer == null || Course_Master_Data.list == null)
                {
                    throw new Exception("Other Object");
                }

                Course_FAQ_List = null;
                Course_Overview_Data = null;
                Batch_Course_List = null;
                Folder_Data_List = null;
            }
            catch
            {
                try
                {
                    Course_FAQ_List = JsonConvert.DeserializeObject<List<Course_FAQ_Data>>(JsonConvert.SerializeObject(res.data));
                    if (Course_FAQ_List == null || Course_FAQ_List.Count <= 0 || Course_FAQ_List[0].question == null || Course_FAQ_List[0].description == null)
                    {
                        throw new Exception("Other Object");
                    }

                    Course_Master_Data = null;
                    Course_Overview_Data = null;
                    Batch_Course_List = null;
                    Folder_Data_List = null;
                }
                catch
                {
                    try
                    {
                        Batch_Course_List = JsonConvert.DeserializeObject<List<Course_Data>>(JsonConvert.SerializeObject(res.data));
                        if (Batch_Course_List == null || Batch_Course_List.Count <= 0 || string.IsNullOrWhiteSpace(Batch_Course_List[0].title) || string.IsNullOrWhiteSpace(Batch_Course_List[0].id))
                        {
                            throw new Exception("Other Object");
                        }

                        Course_Master_Data = null;
                        Course_FAQ_List = null;
                        Course_Overview_Data = null;
                        Folder_Data_List = null;
                    }
                    catch
                    {
                        try
                        {
                            Course_Overview_Data = JsonConvert.DeserializeObject<Course_Overview_Data>(JsonConvert.SerializeObject(res.data));
                            if (Course_Overview_Data.description == null)
                            {
                                throw new Exception("Other Object");
                            }

                            Course_Master_Data = null;
                            Course_FAQ_List = null;
                            Batch_Course_List = null;
                            Folder_Data_List = null;
                        }
                        catch
                        {
                            try
                            {
                                // This last try has no field check, so any payload that Json.NET
                                // can map to Folder_data is accepted as folder data.
                                Folder_Data_List = JsonConvert.DeserializeObject<Folder_data>(JsonConvert.SerializeObject(res.data));

                                Course_Master_Data = null;
                                Course_FAQ_List = null;
                                Batch_Course_List = null;
                                Course_Overview_Data = null;
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }

        private void Display_Layer_User_Control(List<Shop_Course_Content> shop_Course_Contents)
        {
            this.Dispatcher.Invoke(() =>
            {
                // A new Course_Master_Data keeps the current layer but swaps in the filtered list.
                // Setting it on book_Displayer on the UI thread makes the displayer show only
                // those items.
                book_Displayer.Course_Master_Data = new Course_Master_Data()
                {
                    layer = Course_Master_Data.layer,
                    list = shop_Course_Contents
                };
            });
        }

        async void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The whole completion runs on the UI thread through Dispatcher.Invoke, because the
            // viewers are windows and the progress window is closed here. The method awaits
            // nothing.
            this.Dispatcher.Invoke(() =>
            {
                var CURR = Current_Selected_Stream;
                // The progress window is closed first, so it never stays open behind the viewer or
                // the error message.
                PDF_Downloader_And_Displayer.Close();
                // A failed or cancelled download opens no viewer.
                if (e.Error != null || e.Cancelled)
                {
                    MessageBox.Show("Unable to download the file.", "Information");
                    return;
                }
                // The temp file is read before branching, even though only the non-PDF branch uses
                // its text.
                var Data = File.ReadAllText(Temp_PDF_File_Path);

                // A link containing ".pdf" is opened from the URL itself in Web_Link_Viewer. Any
                // other link is treated as HTML notes and rendered from the downloaded file text.
                if (PDF_Downloading_Link.Contains(".pdf"))
                {
                    // Download permission depends on the source. A chat-saved PDF passes false.
                    // For a content_type "0" course, permission comes from the stream item's
                    // is_download. Otherwise it comes from the selected folder's is_download. In
                    // each case "1" grants it.
                    if (chat_Save_PDF)
                    {
                        Web_Link_Viewer Web_Viewer = new Web_Link_Viewer(Recent_Resource_Name, PDF_Downloading_Link + "#toolbar=0", false, CURR, Course_Details)
                        {
                            Topmost = true
                        };
                        Web_Viewer.Owner = this;
                        Current_Open_Window = Web_Viewer;
                        Web_Viewer.ShowDialog();
                        Current_Open_Window = null;
                    }
                    else
                    {
                        if (Course_Details.course_detail.content_type == "0")
                        {
                            Web_Link_Viewer Web_Viewer = new Web_Link_Viewer(Recent_Resource_Name, PDF_Downloading_Link + "#toolbar=0", CURR.is_download == "1", CURR, Course_Details)
                            {
                                Topmost = true
                            };
                            Web_Viewer.Owner = this;
                            Current_Open_Window = Web_Viewer;
                            Current_Open_Window = Web_Viewer;
                            Web_Viewer.ShowDialog();
                            Current_Open_Window = null;
                        }
                        else
                        {
                            Web_Link_Viewer Web_Viewer = new Web_Link_Viewer(Recent_Resource_Name, PDF_Downloading_Link + "#toolbar=0", Current_Selected_folder.is_download == "1" ? true : false, Current_Selected_folder, Course_Details)
                            {
                                Topmost = true
                            };
                            Web_Viewer.Owner = this;
                            Current_Open_Window = Web_Viewer;
                            Web_Viewer.ShowDialog();
                            Current_Open_Window = null;
                        }
                    }
                }
                else
                {
                    Html_Notes_Viewer Web_Viewer = new Html_Notes_Viewer(Recent_Resource_Name, Data)
                    {
                        Topmost = true
                    };
                    Web_Viewer.Owner = this;
                    Current_Open_Window = Web_Viewer;
                    Web_Viewer.ShowDialog();
                    Current_Open_Window = null;
                }

                try
                {
                    // ShowDialog blocks until the viewer closes, so the temp file is deleted only
                    // after viewing. Errors from the delete, such as a locked file, are ignored.
                    File.Delete(Temp_PDF_File_Path);
                }
                catch
                {

                }
            });
        }

        void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress updates are dropped when no downloader window exists. A percentage of 0 is
            // also skipped, for example when the total size is unknown.
            if (PDF_Downloader_And_Displayer != null)
            {
                if (e.ProgressPercentage > 0)
                {
                    this.Dispatcher.Invoke(() => { PDF_Downloader_And_Displayer.Progress = e.ProgressPercentage; });
                }
            }
        }
        private void Display_Shop_Course_Tiles()
        {
            // The skip flag and first-click counter are reset on every rebuild, so a tile click
            // after a rebuild starts again from the fetch branch.
            isSubjectTopicSkip = false;
            firsttime = 0;
            Tiles_Area.Children.Clear();

            // The "All" button appears only at layer 3 on a purchased course, and not for app id
            // "110". It has no Tag, so clicking it shows the full unfiltered list.
            if (App.clientdetails.appid != "110" && Course_Details.course_detail.is_purchased == "1")
            {
                if (Current_Layer == 3)
                {
                    Button All = new Button
                    {
                        Content = "All",
                        Style = FindResource("Tile_Button_Style") as Style,
                        Cursor = Cursors.Hand,
                        BorderThickness = new Thickness(1, 1, 1, 1),
                    };
                    All.Click += Shop_Course_Tile_Button_Click;
                    Tiles_Area.Children.Add(All);
                }
            }

            foreach (var item in Course_Details.tiles)
            {
                if (Course_Details.course_detail.is_purchased == "1")
                {
                    if (Current_Layer != 3)
                    {
                        if (Course_Details.course_detail.content_type == "0")
                        {
                            // The level is parsed from the part of the first tile's revert_api
                            // after the first '#', and this check uses tiles[0] for every item.
                            // For example, "x#3" with no line break keeps only course_combo tiles.
                            // "x#3\r\n..." turns on isSubjectTopicSkip and hides overview tiles. A
                            // revert_api with no '#' throws.
                            if (int.Parse(Course_Details.tiles[0].revert_api.Split('#')[1]) == 3 && !Course_Details.tiles[0].revert_api.Contains("\r\n"))
                            {
                                if (item.type.ToLower().Contains("course_combo"))
                                {

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else if (int.Parse(Course_Details.tiles[0].revert_api.Split('#')[1]) == 3 && Course_Details.tiles[0].revert_api.Contains("\r\n"))
                            {
                                isSubjectTopicSkip = true;
                                if (!item.type.ToLower().Contains("overview"))
                                {

                                }
                                else
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // Inside this content_type "0" branch the ternary always tests
                                // "combo". A tile stays only if its type contains combo, overview,
                                // content, faq or folder.
                                if ((Course_Details.course_detail.content_type == "0" ? item.type.ToLower().Contains("combo") : item.type.ToLower().Contains("dd")) || item.type.ToLower().Contains("overview") || item.type.ToLower().Contains("content") || item.type.ToLower().Contains("faq") || item.type.ToLower().Contains("folder"))
                                {

                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // For other content types the ternary tests "dd" in place of "combo".
                            // The remaining keywords are the same.
                            if ((Course_Details.course_detail.content_type == "0" ? item.type.ToLower().Contains("combo") : item.type.ToLower().Contains("dd")) || item.type.ToLower().Contains("overview") || item.type.ToLower().Contains("content") || item.type.ToLower().Contains("faq") || item.type.ToLower().Contains("folder"))
                            {

                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    else
                    {
                        // At layer 3 the tiles containing content, overview, combo, faq or folder
                        // are all skipped. Only the other kinds remain, such as pdf, video or
                        // test.
                        if (item.type.ToLower().Contains("content") || item.type.ToLower().Contains("overview") || item.type.ToLower().Contains("combo") || item.type.ToLower().Contains("faq"))
                        {
                            continue;
                        }
                        else if (!item.type.ToLower().Contains("folder"))
                        {

                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    // An unpurchased course shows every tile except course_combo tiles when
                    // content_type is "1".
                    if (Course_Details.course_detail.content_type == "1" && item.type.ToLower().Contains("course_combo"))
                    {
                        continue;
                    }
                }

                // The Tile object is stored in Tag. The click handler compares Tag with
                // Selected_Tile and reads its type, revert_api and id from there.
                Button Tile_Button = new Button
                {
                    Tag = item,
                    Content = item.tile_name,
                    Cursor = Cursors.Hand,
                    Style = FindResource("Tile_Button_Style") as Style,
                };

                Tile_Button.Click += Shop_Course_Tile_Button_Click;
                Tiles_Area.Children.Add(Tile_Button);
            }

            // The tile row is 40 units high when at least one button was added, and collapsed to 0
            // otherwise.
            Grid_Row_Tiles_Area.Height = Tiles_Area.Children.Count > 0 ? new GridLength(40) : new GridLength(0);
        }

        private void Shop_Course_Tile_Button_Click(object sender, RoutedEventArgs e)
        {
            back_button = false;
            if (sender is Button)
            {
                // A click is ignored when the same tile is clicked again, unless Book_Refreshed
                // forces a reload. The comparison is by reference against the stored Tag.
                if (Selected_Tile != (sender as Button).Tag || Book_Refreshed)
                {
                    Reset_Tile();
                    Button Tile_Button = sender as Button;
                    // A zero border marks the selected tile. Reset_Tile has just set every
                    // button's border back to 1.
                    Tile_Button.BorderThickness = new Thickness(0, 0, 0, 0);
                    Selected_Tile = Tile_Button.Tag as Tile;

                    // Because && binds tighter than ||, the list is filtered locally in three
                    // cases: at layer 3; in skip mode for a tile whose revert level is not 3; or
                    // in skip mode for a level-3 tile after the first click (firsttime set).
                    // Otherwise the branch below fetches content.
                    if (Current_Layer == 3 || isSubjectTopicSkip && int.Parse(Selected_Tile.revert_api.Split('#')[1]) != 3 || (isSubjectTopicSkip && int.Parse(Selected_Tile.revert_api.Split('#')[1]) == 3 && firsttime != 0))
                    {
                        if (isSubjectTopicSkip)
                        {
                            // In skip mode a locally filtered tile jumps straight to layer 3
                            // without stepping through the subject and topic layers.
                            Current_Layer = 3;
                        }
                        if (Tile_Button.Tag is Tile)
                        {
                            var tile_button_tag = Tile_Button.Tag as Tile;
                            // The tile type maps to a file_type code used to filter the list.
                            // Video also requires the item's payload tile_id to match this tile's
                            // id.
                            switch (tile_button_tag.type.ToLower())
                            {
                                case "pdf":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "1").ToList());
                                    break;
                                case "video":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => (x.file_type == "3" || x.file_type == "10") && x.payload.tile_id == tile_button_tag.id).ToList());
                                    break;
                                case "test":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "t").ToList());
                                    break;
                                case "subjective":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "st").ToList());
                                    break;
                                case "image":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "6").ToList());
                                    break;
                                case "concept":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "7").ToList());
                                    break;
                                case "audio":
                                    Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "13").ToList());
                                    break;
                                case "link":
                                    // Link tiles are split by name. A tile name containing "web"
                                    // shows file_type "11" items, and any other name shows "8".
                                    if (tile_button_tag.tile_name.ToLower().Contains("web"))
                                    {
                                        Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "11").ToList());
                                    }
                                    else
                                    {
                                        Display_Layer_User_Control(Course_Master_Data.list.Where(x => x.file_type == "8").ToList());
                                    }
                                    break;
                                case "content":
                                    Display_Layer_User_Control(Course_Master_Data.list);
                                    break;
                            }
                        }
                        else
                        {
                            // This branch is reached by the "All" button, which has no Tile tag,
                            // so it shows the full list.
                            Display_Layer_User_Control(Course_Master_Data.list);
                        }
                    }
                    else
                    {
                        // firsttime = 1 makes the next click on a level-3 tile in skip mode filter
                        // locally instead of fetching again.
                        firsttime = 1;
                        Display_Windows.First().Selected_Tile = Selected_Tile;
                        if (Selected_Tile.type.ToLower().Contains("folder"))
                        {
                            is_Folder_Click = true;
                        }
                        // Subject, topic and layer are reset to 0 so the content fetch starts from
                        // the top layer for the chosen tile.
                        Selected_Subject_ID = 0;
                        Selected_Topic_ID = 0;
                        Current_Layer = 0;

                        // The worker window is owned by the dashboard and shown non-modally while
                        // the tile's content loads.
                        var worker = new LoadingBackgroundWorker(null) { Owner = GetWindow(this) };
                        worker.DoWork += Get_Shop_Coruse_Content_Worker_DoWork;
                        worker.RunWorkerComplete += Get_Shop_Coruse_Content_Worker_RunWorkerComplete;
                        worker.Show();
                    }
                }
            }
        }

        private void Reset_Tile()
        {
            foreach (var item in Tiles_Area.Children)
            {
                if (item is Button)
                {
                    (item as Button).BorderThickness = new Thickness(1);
                }
            }
        }

        private void Get_Shop_Coruse_Content_Worker_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
         
        }

        private void Load_pdf_data_after_getting()
        {
            this.Dispatcher.Invoke(() =>
            {
                // A parsed PDF list reuses book_Displayer. Otherwise, or when a folder was
                // clicked, a clone of book_Displayer1 is used, so the earlier displayer is not
                // changed.
                var new_window = NewPdfDataList != null ? this.book_Displayer : this.book_Displayer1.Clone();

                if (is_Folder_Click)
                {
                    new_window = book_Displayer1.Clone();
                }

                if (NewPdfDataList != null)
                {
                    new_window.pdfListData = NewPdfDataList;
                }

                // Only the first load of a new page builds and places a displayer. Is_New_Window
                // is cleared below, and load-more calls skip this block.
                if (!Is_Loading_More_Data && Is_New_Window)
                {
                    new_window.Loaded_With_Tile = Selected_Tile;
                    new_window.Page_Loaded_Type = API_Calling_Place;
                    new_window.Tag = Page_Heading.Text;

                    // book_Displayer1 now points at the new displayer, so the next clone is based
                    // on it.
                    book_Displayer1 = new_window;

                    Is_New_Window = false;

                    if (Course_Details.course_detail.content_type == "0")
                    {
                        // When App.pdf_click is set, the normal grid is collapsed and the
                        // displayer replaces whatever was in the dedicated PDF area.
                        if (App.pdf_click)
                        {
                            Normal_grid.Visibility = Visibility.Collapsed;
                            Page_Heading_pdf.Text = "PDFs";
                            Display_Area_pdf.Visibility = Visibility.Visible;
                            Display_Area_pdf_border.Children.Clear();
                            Display_Area_pdf_border.Children.Add(new_window);
                        }
                        else
                        {
                            Add_And_Manage_Window_and_Tile(new_window);
                        }
                    }
                    else
                    {
                        Add_And_Manage_Folder_and_Tile(new_window);
                    }

                    Hide_Top_Filters();

                    Shop_Course_Search.Visibility = Visibility.Hidden;

                    // is_Folder_Click is left true after any new window is shown, so the next load
                    // also clones book_Displayer1 unless something else resets the flag.
                    is_Folder_Click = true;
                }
            });
        }
    }
}
