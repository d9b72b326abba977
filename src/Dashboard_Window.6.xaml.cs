/*
 * Drives the dashboard's live tests and live classes sections. Menu and filter clicks reset the
 * paging fields and open a LoadingBackgroundWorker, whose DoWork handler fetches one page from
 * API_Manager and builds a Resource_List_Viewer on the UI thread through Dispatcher.Invoke.
 * Clicking a test stores it in Current_Live_Test, and every later handler reads that shared field.
 * Subjective tests open Subjective_Test_Series_Controls, where answers are picked as a PDF, sent
 * to S3, cached locally and then registered with the API. Other tests open web windows whose
 * address carries an encrypted JSON payload.
 */
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
namespace WelneNia
{
    public partial class Dashboard_Window : Window
    {
        #region Go To Different Sections

        /// <summary>
        /// Opens the live section from the menu. The heading set here is replaced once
        /// Live_Videos_Click runs Get_Live_Video_List_According_To_Type, which writes "Live
        /// Classes" for type 0.
        /// </summary>
        private void Grid_Live_Classes_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears any open PDF view before the section switches, so no document stays on screen
            // over the new list.
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Collapsed;
            // Clears every menu highlight first, so only the entry flagged next shows as selected.
            Reset_Menu_Color();
            Live_Classes.Is_Selected = true;
            Page_Heading.Text = "Live Tests";

            // Passing nulls works because Live_Videos_Click never reads its sender or event
            // arguments; it always starts from the Live (type 0) class list.
            Live_Videos_Click(null, null);
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            // Forces a collection right after the old windows and tiles are dropped, so their
            // memory is reclaimed at once.
            GC.Collect();
            Security_Message_Area.Visibility = Visibility.Collapsed;
            // A row height of zero collapses the tile strip, leaving the list viewer as the only
            // content.
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        /// <summary>
        /// Always loads the Live (type 0) test list, whichever filter was active before.
        /// Create_Test_Window_Closed also calls it to reload the list after an attempt window
        /// closes.
        /// </summary>
        void Live_Test_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shop_Course_Search.Visibility = Visibility.Collapsed;
            Reset_Menu_Color();
            Live_Test.Is_Selected = true;
            Page_Heading.Text = "Live Tests";

                    // Selecting the Live filter also starts the background fetch, so the clearing
                    // below follows a worker that is already showing.
                    Live_Test_Filter_MouseDown(null, null);
                    Display_Windows.Clear();
                    Tiles_Area.Children.Clear();
                    GC.Collect();
                    Security_Message_Area.Visibility = Visibility.Collapsed;
                    Grid_Row_Tiles_Area.Height = new GridLength(0);
                Reset_pdf_UI();
        }

        /// <summary>
        /// Shared by the three test filters. It resets paging and starts a non-modal loading worker
        /// that fetches the first page for current_Live_Test_Type.
        /// </summary>
        void Get_Live_Test_Series_List_According_To_Type()
        {
            // 0 gives "Live Tests", 1 gives "Upcoming Tests", and any other value gives "Completed
            // Tests". This text later becomes the viewer's Tag.
            Page_Heading.Text = current_Live_Test_Type == 0 ? "Live Tests" : current_Live_Test_Type == 1 ? "Upcoming Tests" : "Completed Tests";

            // The page starts at 0 because DoWork increments it before each request, so the first
            // call asks for page 1.
            Live_Test_Page = 0;
            Live_Test_Completed = false;

            // A fresh, empty list signals DoWork to replace it with the first page instead of
            // appending.
            Live_Test_Seriese_List = new List<Models.Test_Series_Data>();

            var LoadingBackgroundWorker = new LoadingBackgroundWorker(null)
            {
                Owner = this
            };
            LoadingBackgroundWorker.DoWork += Get_Live_Tests_List_From_API_DoWork;
            LoadingBackgroundWorker.RunWorkerComplete += Get_Live_Tests_List_From_API_RunWorkerComplete;
            // Show is non-modal, so the clearing below runs right after the worker window opens.
            LoadingBackgroundWorker.Show();

            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Security_Message_Area.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Live Tests

        /// <summary>
        /// Thickness 4 is the unselected underline. The filter handlers set the chosen tab to 5
        /// after calling this.
        /// </summary>
        void Reset_Live_Upcoming_Completed_Test()
        {
            Live_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 4);
            Upcoming_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 4);
            Completed_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 4);
        }
        /// <summary>
        /// Each filter handler follows the same order: reset all underlines, thicken the chosen
        /// one, set the type, then reload the list from page 1.
        /// </summary>
        private void Live_Test_Filter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Test();
            Live_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 5);
            current_Live_Test_Type = 0;

            Get_Live_Test_Series_List_According_To_Type();
        }

        private void Upcoming_Test_Filter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Test();
            Upcoming_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 5);
            current_Live_Test_Type = 1;

                Get_Live_Test_Series_List_According_To_Type();
        }

        private void Completed_Test_Filter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Test();
            Completed_Test_Filter.BorderThickness = new Thickness(0, 0, 0, 5);
            current_Live_Test_Type = 2;

                Get_Live_Test_Series_List_According_To_Type();
        }

        /// <summary>
        /// Left empty; DoWork builds and shows the list itself.
        /// </summary>
        private void Get_Live_Tests_List_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Fetches the next page and shows the whole accumulated list. The load-more handler calls
        /// it again, so each call adds one page to Live_Test_Seriese_List.
        /// </summary>
        private void Get_Live_Tests_List_From_API_DoWork(object sender, DoWorkEventArgs e)
        {

            // Incremented before the request, so the first call after a reset asks for page 1, the
            // next for page 2, and so on.
            Live_Test_Page++;
            var Live_Video_Responce = API_Manager.Get_Live_Test(Live_Test_Page, current_Live_Test_Type);
            // The response is handled on the UI thread because the code below creates controls and
            // shows message boxes. The nested Invoke calls inside run inline, since they are
            // already on that thread.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (!Live_Video_Responce.status)
                    {
                        // A failed response is treated differently depending on connectivity. When
                        // online, only a message containing "logged" ends the session; any other
                        // failure becomes an empty page.
                        if (Helper.Check_Internet_Connection())
                        {
                            // The check is case-insensitive through ToLower. The return exits this
                            // lambda, so the filter bar below is not shown before the forced
                            // log-out.
                            if (Live_Video_Responce.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(Live_Video_Responce.message, "", MessageBoxButton.OK);
                                Forced_Log_Out();
                                return;
                            }
                            else
                            {
                                // An empty page reaches the end-of-list check below with a count
                                // of 0, which marks loading as completed.
                                Live_Video_Responce.data = new List<Models.Test_Series_Data>();
                            }
                        }
                        else
                        {
                            // Returns without touching the list or the filters, so the previous
                            // view stays as it was.
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                            return;
                        }
                    }


                    // The first page becomes the list object itself. Later pages are appended one
                    // item at a time.
                    if (Live_Test_Seriese_List.Count <= 0)
                    {
                        Live_Test_Seriese_List = Live_Video_Responce.data as List<Models.Test_Series_Data>;
                    }
                    else
                    {
                        (Live_Video_Responce.data as List<Models.Test_Series_Data>).ForEach(x =>
                        {
                            Live_Test_Seriese_List.Add(x);
                        });
                    }


                    // The list ends on an empty page or a short page. Example: with a limit of 10,
                    // a page of 7 items sets Live_Test_Completed, while a page of 10 leaves it
                    // false so a further load is allowed.
                    if ((Live_Video_Responce.data as List<Models.Test_Series_Data>).Count == 0 || Live_Video_Responce.limit > (Live_Video_Responce.data as List<Models.Test_Series_Data>).Count)
                    {
                        Live_Test_Completed = true;
                    }
                    Dispatcher.Invoke(() =>
                    {
                        // Builds a new viewer over the whole accumulated list each time. The
                        // second argument is true only for the Live (type 0) filter.
                        var Test_Series_List_Viewer = new Partial_View.Resource_List_Viewer(Live_Test_Seriese_List, current_Live_Test_Type == 0);
                        Test_Series_List_Viewer.Resource_Click += Test_Series_List_Viewer_Resource_Click;
                        Test_Series_List_Viewer.Load_More_Data += Test_Series_List_Viewer_Load_More_Data;
                        Dispatcher.Invoke(() =>
                        {
                            Test_Series_List_Viewer.Tag = Page_Heading.Text;
                        });

                            // Hands the new viewer to the shared window and tile manager that the
                            // section handlers cleared beforehand.
                            Add_And_Manage_Window_and_Tile(Test_Series_List_Viewer);
                    });
                }
                catch (Exception ex)
                {

                    // Exceptions from parsing or building the viewer stop the list update, but
                    // execution still continues to the filter bar below.
                    ex.ToString();
                }

                // The three test filters are shown only after a page has been handled, and not on
                // either of the early returns above.
                Hide_Top_Filters();
                Live_Test_Filter.Visibility = Visibility.Visible;
                Upcoming_Test_Filter.Visibility = Visibility.Visible;
                Completed_Test_Filter.Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Raised by the viewer when more rows are wanted. Once a short or empty page has been
        /// seen, further requests are ignored.
        /// </summary>
        private void Test_Series_List_Viewer_Load_More_Data(object sender, EventArgs e)
        {
            if (!Live_Test_Completed)
            {
                // Called directly instead of through a worker, with the same page increment and
                // append as a normal load.
                Get_Live_Tests_List_From_API_DoWork(null, null);
            }
        }

        /// <summary>
        /// Chooses a window by set_type and start time. Values "3" and "6" open the subjective test
        /// controls, "0" opens the objective controls, and any other value does nothing.
        /// </summary>
        private void Test_Series_List_Viewer_Resource_Click(object sender, EventArgs e)
        {
            var Tile = sender as Partial_View.Resource_List_Viewer;
            // Stored for the later handlers (paper, answers, upload, rank, attempt), which all
            // read Current_Live_Test instead of their sender.
            Current_Live_Test = Tile.Resource_Data as Models.Test_Series_Data;

            var current_Timestamp = DateTime.Now;
            current_Timestamp = current_Timestamp.ToUniversalTime();

            // Milliseconds since the Unix epoch in UTC, matching start_date seconds multiplied by
            // 1000. Example: start_date "100" becomes 100000 ms.
            double timestamp = (current_Timestamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            if (Current_Live_Test.set_type == "3" || Current_Live_Test.set_type == "6")
            {
                // TestId is kept for the upload path. The S3 key, the local cache file name and
                // the API call all use it.
                TestId = Current_Live_Test.id;
                Test_Course_ID = Current_Live_Test.course_id;
                // long.Parse throws on a non-numeric start_date. If the current time equals the
                // start time exactly, neither branch runs.
                if (timestamp > long.Parse(Current_Live_Test.start_date) * 1000)
                {
               
                        // is_reattempt, start_date and end_date must all parse as long, and
                        // Current_Resource must be a Live_Test_Resource_Viewer, or this line
                        // throws.
                        var Resource_Data_Viewer = new Subjective_Test_Series_Controls(Current_Live_Test.test_series_name, Current_Live_Test.state, long.Parse(Current_Live_Test.is_reattempt), Current_Live_Test.result_date, long.Parse(Current_Live_Test.start_date), long.Parse(Current_Live_Test.end_date), (Tile.Current_Resource as Controls.Live_Test_Resource_Viewer).Resource_Image.Source, Current_Live_Test.attempt);
                        Resource_Data_Viewer.View_Answers += Subjective_Live_Test_Series_Controls_View_Answers;
                        Resource_Data_Viewer.Paper_click += Subjective_Live_Test_Series_Controls_Paper_Click;
                        Resource_Data_Viewer.Upload_Answer += Subjective_Live_Test_Series_Controls_Upload_Answer;
                        Resource_Data_Viewer.Show_result += Subjective_Live_Test_Series_Controls_Test_Marks;
                        Resource_Data_Viewer.Topmost = true;
                        Resource_Data_Viewer.Owner = this;

                        // Current_Open_Window points at the modal dialog only while ShowDialog
                        // blocks, and is cleared once it closes.
                        Current_Open_Window = Resource_Data_Viewer;
                        Resource_Data_Viewer.ShowDialog();
                        Current_Open_Window = null;
                }
                else if (timestamp < long.Parse(Current_Live_Test.start_date) * 1000)
                {
                    var message = "This test will be available on ";
                    // The start time in seconds is shifted forward by 5 hours 30 minutes before
                    // formatting, e.g. an offset of 0 displays as "01 Jan,1970 05:30 AM".
                    var X = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Live_Test.start_date));
                    X = X.AddHours(5);
                    X = X.AddMinutes(30);

                    MessageBox.Show(message += X.ToString("dd MMM,yyyy hh:mm tt"), "Information", MessageBoxButton.OK);
                }
            }
            else if (Current_Live_Test.set_type == "0")
            {
                // Same comparison as the subjective branch, in milliseconds.
                long date_current = long.Parse(Current_Live_Test.start_date) * 1000;

                if (timestamp > date_current)
                {

                        var Resource_Data_Viewer = new Test_Series_Controls(Current_Live_Test.test_series_name, Current_Live_Test.state, long.Parse(Current_Live_Test.is_reattempt), Current_Live_Test.result_date, long.Parse(Current_Live_Test.start_date), long.Parse(Current_Live_Test.end_date), (Tile.Current_Resource as Controls.Live_Test_Resource_Viewer).Resource_Image.Source);
                        Resource_Data_Viewer.View_Answers += Live_Test_Series_Controls_View_Answers;
                        Resource_Data_Viewer.Attempt_Now += Live_Test_Series_Controls_Attempt_Now;
                        Resource_Data_Viewer.View_Rank += Live_Test_Series_Controls_View_Rank;
                        Resource_Data_Viewer.Topmost = true;
                        Resource_Data_Viewer.Owner = this;

                        Current_Open_Window = Resource_Data_Viewer;
                        Resource_Data_Viewer.ShowDialog();
                        Current_Open_Window = null;
                }
                else if (timestamp < long.Parse(Current_Live_Test.start_date) * 1000)
                {
                    var message = "This test will be available on ";
                    var X = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Live_Test.start_date));
                    X = X.AddHours(5);
                    X = X.AddMinutes(30);

                    MessageBox.Show(message += X.ToString("dd MMM,yyyy hh:mm tt"), "Information", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// A non-empty question address opens in the viewer with "#toolbar=0" added. An empty one
        /// shows "File Not Found".
        /// </summary>
        private void Subjective_Live_Test_Series_Controls_Paper_Click(object sender, EventArgs e)
        {
            var selectedRes = Current_Live_Test;
            if (selectedRes.question != "")
            {
                var Viewer = new Web_Link_Viewer(selectedRes.test_series_name, selectedRes.question + "#toolbar=0", true) { Topmost = true };
                // The dashboard drops its own Topmost while the viewer is modal and takes it back
                // afterwards, so the viewer stays in front.
                Topmost = false;
                Viewer.Owner = this;
                Viewer.ShowDialog();
                Topmost = true;
                return;
            }

            MessageBox.Show("File Not Found", "Information", MessageBoxButton.OK);
        }

        /// <summary>
        /// Marks are fetched only after result_date. Before that, the shifted result time is shown
        /// instead.
        /// </summary>
        private void Subjective_Live_Test_Series_Controls_Test_Marks(object sender, EventArgs e)
        {
            var selectedRes = Current_Live_Test;

            var current_Timestamp = DateTime.Now;
            current_Timestamp = current_Timestamp.ToUniversalTime();
            double timestamp = (current_Timestamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            if (timestamp > long.Parse(selectedRes.result_date) * 1000)
            {
                var LoadingBackgroundWorker = new LoadingBackgroundWorker(null)
                {
                    Owner = this
                };
                LoadingBackgroundWorker.DoWork += Subjective_test_marks_DoWork;
                LoadingBackgroundWorker.RunWorkerComplete += Subjective_test_marks_RunWorkerComplete;

                // ShowDialog blocks this handler until the marks worker finishes.
                LoadingBackgroundWorker.ShowDialog();
            }
            else
            {
                var message = "Result will be available on ";
                var X = DateTimeOffset.FromUnixTimeSeconds(long.Parse(selectedRes.result_date));
                X = X.AddHours(5);
                X = X.AddMinutes(30);
                MessageBox.Show(message += X.ToString("dd MMM,yyyy hh:mm tt"), "Information", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Answer keys follow the same result_date gate as marks. After that date, an empty answers
        /// value shows "File Not Found".
        /// </summary>
        private void Subjective_Live_Test_Series_Controls_View_Answers(object sender, EventArgs e)
        {
            var selectedRes = Current_Live_Test;

            var current_Timestamp = DateTime.Now;
            current_Timestamp = current_Timestamp.ToUniversalTime();
            double timestamp = (current_Timestamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            if (timestamp > long.Parse(selectedRes.result_date) * 1000)
            {
                if (selectedRes.answers != "")
                {
                    var Viewer = new Web_Link_Viewer(selectedRes.title, selectedRes.answers + "#toolbar=0#toolbar=0", false);
                    Viewer.Topmost = true;
                    Viewer.Owner = this;

                    Current_Open_Window = Viewer;
                    Viewer.ShowDialog();
                    Current_Open_Window = null;
                }
                else
                {
                    MessageBox.Show("File Not Found", "Infromation", MessageBoxButton.OK);
                }
            }
            else
            {
                var message = "Answer key will be available on ";
                var X = DateTimeOffset.FromUnixTimeSeconds(long.Parse(selectedRes.result_date));
                X = X.AddHours(5);
                X = X.AddMinutes(30);
                MessageBox.Show(message += X.ToString("dd MMM,yyyy hh:mm tt"), "Information", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Branches on the sender button's content. The "Upload" branch checks permission and
        /// end_date and then uploads a chosen PDF. The other branch shows the student's submitted
        /// answer.
        /// </summary>
        private void Subjective_Live_Test_Series_Controls_Upload_Answer(object sender, EventArgs e)
        {
            var selectedRes = Current_Live_Test;
            var Resource_Toggle = sender as Button;

            if (Resource_Toggle.Content == "Upload")
            {
                // Uploading needs upload_allowed of "1" and a current time strictly before
                // end_date multiplied by 1000.
                if (selectedRes.upload_allowed == "1")
                {
                    var current_Timestamp = DateTime.Now;
                    current_Timestamp = current_Timestamp.ToUniversalTime();

                    double timestamp = (current_Timestamp - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    if (timestamp < (long.Parse(selectedRes.end_date) * 1000))
                    {
                        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Filter = "PDF files (*.pdf)|*.pdf";
                        openFileDialog.Title = "Select a PDF file";
                        // ShowDialog returns a nullable bool, so only an explicit OK equals true.
                        // A cancel or a closed dialog goes to the else branch.
                        var result = openFileDialog.ShowDialog();
                        //   Check if user clicked OK
                        bool dialog_result = true;
                        if (result == dialog_result)
                        {
                            // Stored in the filePath field because
                            // Upload_Answer_From_Local_live_DoWork and UploadFileToS3liveAsync
                            // read it from there.
                            filePath = openFileDialog.FileName;
                            var LoadingBackgroundWorker = new LoadingBackgroundWorker(filePath, this)
                            {
                                Owner = this
                            };
                            LoadingBackgroundWorker.DoWork += Upload_Answer_From_Local_live_DoWork;
                            LoadingBackgroundWorker.RunWorkerComplete += Upload_Answer_From_Local_RunWorkerComplete;

                            LoadingBackgroundWorker.ShowDialog();
                        }
                        else
                        {
                            // After a cancel, both the content and the tag are set back to
                            // "Upload".
                            Resource_Toggle.Content = "Upload";
                            Resource_Toggle.Tag = "Upload";
                        }
                    }
                    else
                    {
                        MessageBox.Show("You can't Upload Now , Exam time Expire.", "Information", MessageBoxButton.OK);
                    }
                }
                else
                {
                    MessageBox.Show("You can't Upload Now", "Information", MessageBoxButton.OK);
                }
            }
            else
            {
                // With no server answer recorded (empty or "0"), the local cached copy is shown if
                // it exists. Otherwise nothing opens.
                if (string.IsNullOrEmpty(selectedRes.answers_by_student) || selectedRes.answers_by_student == "0")
                {
                    // This path is the same one UploadFileToS3liveAsync writes after a successful
                    // upload, keyed by TestId.
                    local_url = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\subjective_test_" + TestId + ".pdf";
                    if (File.Exists(local_url))
                    {
                        var Viewer = new Web_Link_Viewer(selectedRes.title, local_url + "#toolbar=0", false) { Topmost = true };
                        Topmost = false;
                        Viewer.Owner = this;
                        Viewer.ShowDialog();
                        Topmost = true;
                    }
                }
                else
                {
                    var Viewer = new Web_Link_Viewer(selectedRes.title, selectedRes.answers_by_student + "#toolbar=0", true) { Topmost = true };
                    Topmost = false;
                    Viewer.Owner = this;
                    Viewer.ShowDialog();
                    Topmost = true;
                }

                // Set in every case of this branch, whether or not a viewer opened.
                App.upload_check = true;
            }

        }

        /// <summary>
        /// Runs in the loading worker and blocks on the async upload through
        /// GetAwaiter().GetResult(). The result is the uploaded address, or null when the upload
        /// failed.
        /// </summary>
        private void Upload_Answer_From_Local_live_DoWork(object sender, DoWorkEventArgs e)
        {
            string _filepath = filePath;
            var test_id = e.Argument;
            if (!string.IsNullOrEmpty(_filepath))
            {
                string url = UploadFileToS3liveAsync(_filepath).GetAwaiter().GetResult();
                e.Result = url;
            }
        }

        /// <summary>
        /// Uploads the PDF to S3 with Cognito credentials, downloads it back into the local cache,
        /// and then registers the address with the API. On any exception it returns null and sets
        /// App.upload_check to false.
        /// </summary>
        public async Task<string> UploadFileToS3liveAsync(String file)
        {
            if (!Helper.Check_Internet_Connection())
            {
                MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                return null;
            }
            var bucketRegion = App.clientdetails.S3_Region;
            var bucketName = App.clientdetails.Bucket_Name;
            var _cid1 = App.clientdetails.Cognito_ID;
            // Builds the key from the app id, user id, test id and a millisecond stamp. Example:
            // app "a", user "7", test "9", time 123 gives
            // "a/subjective_test_doc_user/7/9/7_123_pdf.pdf".
            string key = string.Format("{0}/subjective_test_doc_user/{1}/{2}/{3}_{4}_pdf.pdf", App.clientdetails.appid, User_Profile_Details.id, TestId, User_Profile_Details.id, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

            try
            {
                // Credentials come from the Cognito identity pool id and region held in
                // App.clientdetails.
                var credentials = new CognitoAWSCredentials(_cid1, bucketRegion);
                using (var s3Client = new AmazonS3Client(credentials, bucketRegion))
                {
                    var request = new TransferUtilityUploadRequest()
                    {
                        BucketName = bucketName,
                        Key = key,
                        FilePath = filePath,
                        ContentType = "application/pdf",
                    };
                    TransferUtility fileTransferUtility = new TransferUtility(s3Client);
                    // The download and the API call below start only after this transfer has
                    // completed.
                    await fileTransferUtility.UploadAsync(request);

                    var distribution = App.clientdetails.CloudFront_URL;
                    // The public address is the CloudFront host plus the same S3 key.
                    var newUrl = "https://" + distribution + "/" + key;
                    var cache_path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\subjective_test_" + TestId + ".pdf";

                    using (System.Net.WebClient webClient = new System.Net.WebClient())
                    {
                        // The uploaded file is fetched back over HTTPS into the cache path that
                        // the upload button's view branch checks.
                        webClient.DownloadFile(newUrl, cache_path);
                    }
                    // Registration runs after caching, so a failed download skips it and falls
                    // into the catch blocks.
                    await UploadAnswerFromLocal_liveAsync(newUrl);

                    return newUrl;
                }
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                // Both catch blocks act the same way: they show a message, clear upload_check, and
                // return null to DoWork.
                MessageBox.Show("Answer Not Uploaded", "", MessageBoxButton.OK);
                App.upload_check = false;
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Answer Not Uploaded", "", MessageBoxButton.OK);
                App.upload_check = false;
                return null;
            }
        }

        /// <summary>
        /// Sends the uploaded address to the API on a pool thread, then returns to the UI thread
        /// for the message box and the state changes.
        /// </summary>
        private async Task UploadAnswerFromLocal_liveAsync(string newUrl)
        {
            await Task.Run(() =>
            {
                var selectedRes = Current_Live_Test;
                var res = API_Manager.Subjective_test_api(selectedRes.course_id, newUrl, TestId, User_Profile_Details.id);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (res.status)
                    {
                        MessageBox.Show(res.message, "Information", MessageBoxButton.OK);   
                        // attempt and upload_check follow the API status. They become "1" and true
                        // on success, and "0" and false otherwise.
                        selectedRes.attempt = "1";
                        App.upload_check = true;
                    }
                    else
                    {
                        MessageBox.Show(res.message, "", MessageBoxButton.OK);
                        selectedRes.attempt = "0";
                        App.upload_check = false;
                    }
                });
            });
        }


        /// <summary>
        /// Opens the rank page. The test details are serialized to JSON, encrypted, and passed as
        /// the data query value.
        /// </summary>
        private void Live_Test_Series_Controls_View_Rank(object sender, EventArgs e)
        {
            // A blank lang falls back to "1" and a blank state to "0". first_attempt is always "1"
            // here.
            var encrypt_url = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(new Hashtable
            {
                 {"jwt" , Properties.Settings.Default.CST_ID},
                 { "user_id" , User_Profile_Details.id },
                 {"course_id" , Current_Live_Test.course_id },
                 {"test_id" , Current_Live_Test.id},
                 {"lang" , string.IsNullOrWhiteSpace(Current_Live_Test.lang_used) ? "1" : Current_Live_Test.lang_used},
                 {"state" , string.IsNullOrWhiteSpace(Current_Live_Test.state) ? "0" : Current_Live_Test.state },
                 {"test_type" , Current_Live_Test.test_type},
                 { "first_attempt" , "1" }
            }));


            var Viewer = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/LiveTest/result_window?data=" + encrypt_url) { Topmost = true };
            Topmost = false;
            Viewer.Owner = this;
            Viewer.ShowDialog();
            Topmost = true;


        }

        /// <summary>
        /// Builds the attempt payload and opens the attempt page. first_attempt is "1" only when
        /// state is empty; every other branch leaves it "0".
        /// </summary>
        private void Live_Test_Series_Controls_Attempt_Now(object sender, EventArgs e)
        {
            string current_first_attempt = "0";

            if (Current_Live_Test.state == "")
            {
                current_first_attempt = "1";
            }
            else if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(Current_Live_Test.end_date))
            {
                current_first_attempt = "0";
            }
            else if (int.Parse(Current_Live_Test.is_reattempt) > 0)
            {
                current_first_attempt = "0";
            }


            // Unlike the rank and answer payloads, a blank state is sent as "" and appid is
            // included.
            var encrypt_url = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(new Hashtable
            {
                 {"jwt" , Properties.Settings.Default.CST_ID},
                 { "user_id" , User_Profile_Details.id },
                 {"course_id" , Current_Live_Test.course_id },
                 {"test_id" , Current_Live_Test.id},
                 {"lang" , string.IsNullOrWhiteSpace(Current_Live_Test.lang_used) ? "1" : Current_Live_Test.lang_used},
                 {"state" , string.IsNullOrWhiteSpace(Current_Live_Test.state) ? "" : Current_Live_Test.state },
                 {"test_type" , Current_Live_Test.test_type},
                 { "first_attempt" , current_first_attempt },
                 { "appid" , App.clientdetails.appid  }
            }));

            var Create_Test_Viewer = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/LiveTest/attempt_now_window?data=" + encrypt_url);


            // Closing the window reloads the Live test list from page 1.
            Create_Test_Viewer.Closed += Create_Test_Window_Closed;
            Create_Test_Viewer.Topmost = true;
            Topmost = false;
            Create_Test_Viewer.Owner = this;
            Create_Test_Viewer.ShowDialog();
            Topmost = true;
            // The flag is read after the modal window returns, so the stored test is marked with
            // state "1" once its window reports a refresh is needed.
            if (Create_Test_Viewer.Refresh_Needed)
            {
                Current_Live_Test.state = "1";
            }
        }

        private void Create_Test_Window_Closed(object sender, EventArgs e)
        {
            Live_Test_MouseDown(null, null);
        }

        /// <summary>
        /// Uses the same first_attempt rules as Attempt_Now but opens the learn-result page. A
        /// blank state is sent as "0" and appid is not included.
        /// </summary>
        private void Live_Test_Series_Controls_View_Answers(object sender, EventArgs e)
        {
            string current_first_attempt = "0";

            if (Current_Live_Test.state == "")
            {
                current_first_attempt = "1";
            }
            else if (App.Server_Time.ToUnixTimeSeconds() > long.Parse(Current_Live_Test.end_date))
            {
                current_first_attempt = "0";
            }
            else if (int.Parse(Current_Live_Test.is_reattempt) > 0)
            {
                current_first_attempt = "0";
            }
            var encrypt_url = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(new Hashtable
            {
                 {"jwt" , Properties.Settings.Default.CST_ID},
                 { "user_id" , User_Profile_Details.id },
                 {"course_id" , Current_Live_Test.course_id },
                 {"test_id" , Current_Live_Test.id},
                 {"lang" , string.IsNullOrWhiteSpace(Current_Live_Test.lang_used) ? "1" : Current_Live_Test.lang_used},
                  {"state" , string.IsNullOrWhiteSpace(Current_Live_Test.state) ? "0" : Current_Live_Test.state },
                 {"test_type" , Current_Live_Test.test_type},
                 { "first_attempt" , current_first_attempt }
            }));

            var Viewer = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/LiveTest/learn_result_window?data=" + encrypt_url) { Topmost = true };
            Topmost = false;
            Viewer.Owner = this;
            Viewer.ShowDialog();
            Topmost = true;
        }

        #endregion



        /// <summary>
        /// Class filters follow the same pattern as the test filters: reset the underlines, thicken
        /// the chosen one, set the type, then reload from the first page.
        /// </summary>
        private void Live_Videos_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Videos();
            // Only the Live filter clears the PDF view; the Upcoming and Completed handlers leave
            // it as it is.
            Reset_pdf_UI();
            Live_Videos.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Live_Video_Type = 0;
            Get_Live_Video_List_According_To_Type();
        }

        private void Upcoming_Videos_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Videos();
            Upcoming_Videos.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Live_Video_Type = 1;
            Get_Live_Video_List_According_To_Type();
        }

        private void Completed_Videos_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Live_Upcoming_Completed_Videos();
            Completed_Videos.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Live_Video_Type = 2;
            Get_Live_Video_List_According_To_Type();
        }

        private void Reset_Live_Upcoming_Completed_Videos()
        {
            Live_Videos.BorderThickness = new Thickness(0, 0, 0, 4);
            Upcoming_Videos.BorderThickness = new Thickness(0, 0, 0, 4);
            Completed_Videos.BorderThickness = new Thickness(0, 0, 0, 4);
        }

        /// <summary>
        /// Resets the class paging fields and starts a non-modal worker whose DoWork handler loads
        /// the first page for Current_Live_Video_Type.
        /// </summary>
        private void Get_Live_Video_List_According_To_Type()
        {
            // 0 gives "Live Classes", 1 gives "Upcoming Classes", and any other value gives
            // "Completed Classes".
            Page_Heading.Text = Current_Live_Video_Type == 0 ? "Live Classes" : Current_Live_Video_Type == 1 ? "Upcoming Classes" : "Completed Classes";

            // Resets the shared list, completion flag and page index before the worker starts, so
            // its first request begins from scratch.
            Live_Videos_List = new List<Models.Live_Video_Data_New>();
            Live_Loading_Completed = false;
            Live_Video_Page = 0;
            var LoadingBackgroundWorker = new LoadingBackgroundWorker(null)
            {
                Owner = this
            };
            LoadingBackgroundWorker.DoWork += Get_Live_Videos_List_From_API_DoWork;
            LoadingBackgroundWorker.RunWorkerComplete += Get_Live_Videos_List_From_API_RunWorkerComplete;
            // The worker window is non-modal, so the old windows and tiles are cleared while it
            // runs.
            LoadingBackgroundWorker.Show();
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Security_Message_Area.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Left empty; completion work is done in the DoWork handler.
        /// </summary>
        private void Get_Live_Videos_List_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }
    }
}
