/*
 * Opens course resources in Dashboard_Window: tests, images, HTML content, web links and videos,
 * from two sources, Current_Selected_Stream (a Shop_Course_Content) and Current_Selected_folder (a
 * FileResult). Most actions come as a library/folder pair that differ mainly in which source they
 * read and which handlers they wire. Opening a subjective test sets the shared TestId and
 * Test_Course_ID fields; later upload and view handlers rely on these. An upload goes from the
 * dialog's Upload_Answer event, through a PDF picker and a LoadingBackgroundWorker DoWork handler,
 * to an S3 upload. It then caches a local copy, records the answer through API_Manager, and
 * updates the resource's attempt flag and App.upload_check.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Properties;
using YoutubeExplode;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Dashboard_Window.xaml
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Shows the test dialog for the selected library resource once its start time has passed,
        /// otherwise reports when it opens. sender must be a Grid whose first child is a
        /// Shop_Resource_Viewer, because its image is passed to the dialog; any other sender makes
        /// the as-casts yield null and throws.
        /// </summary>
        private void Open_Test_Series_From_My_Library(object sender)
        {
            // The selection is read once into a local, so every later step in this method uses the
            // same resource.
            Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;
            // epoch is the current time in milliseconds since the Unix epoch; start_date and
            // end_date hold seconds, so they are multiplied by 1000 before comparing.
            double epoch;
            DateTime dt = DateTime.Now;
            dt = dt.ToUniversalTime();
            TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            epoch = t.TotalMilliseconds;

            // Resources with file_type "st" open the subjective test dialog; every other type
            // opens the objective Test_Series_Controls dialog.
            if (Current_Selected_Resource.file_type == "st")
            {
                // TestId is a shared field: the S3 object key and the cached answer file name are
                // built from it later, so it must be set before any upload or view handler runs.
                TestId = Current_Selected_Resource.id;
                Test_Course_ID = Course_Details.course_detail.id;
                // Example: start_date "100" gives 100000 ms, so the dialog opens only once epoch
                // exceeds 100000. If epoch equals that value exactly, neither branch runs and
                // nothing is shown. long.Parse throws on a missing or non-numeric start_date, and
                // nothing here catches it.
                if (epoch > long.Parse(Current_Selected_Resource.start_date) * 1000)
                {
                    // The dialog is stored in the test_Series_Controls field, not a local, and it
                    // also receives the resource's attempt value.
                    test_Series_Controls = new Subjective_Test_Series_Controls(
                        Current_Selected_Resource.title,
                        Current_Selected_Resource.state,
                        long.Parse(Current_Selected_Resource.is_reattempt),
                        Current_Selected_Resource.result_date,
                        long.Parse(Current_Selected_Resource.start_date),
                        long.Parse(Current_Selected_Resource.end_date),
                        ((sender as Grid).Children[0] as Shop_Resource_Viewer).Resource_Image.Source,
                        Current_Selected_Resource.attempt);
                    // These four events route the dialog's buttons back to this window's library
                    // handlers; the folder path wires the _Folder variants instead.
                    test_Series_Controls.View_Answers += Subjective_Test_Series_Controls_View_Answers;
                    test_Series_Controls.Paper_click += Subjective_Test_Series_Controls_Paper_Click;
                    test_Series_Controls.Upload_Answer += Subjective_Test_Series_Controls_Upload_Answer;
                    test_Series_Controls.Show_result += Subjective_Test_Series_Controls_Test_Marks;
                    // Current_Open_Window points at the modal dialog only while it is open and is
                    // reset to null once ShowDialog returns.
                    test_Series_Controls.Topmost = true;
                    test_Series_Controls.Owner = this;
                    Current_Open_Window = test_Series_Controls;
                    test_Series_Controls.ShowDialog();
                    Current_Open_Window = null;
                }
                else if (epoch < (long.Parse(Current_Selected_Resource.start_date) * 1000))
                {
                    // The UTC start instant is shifted by a fixed 5 hours 30 minutes before
                    // formatting, so the text shows UTC+05:30 clock time, e.g. "05 Mar,2024 02:30
                    // PM".
                    MessageBox.Show("This test will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Selected_Resource.start_date)).AddHours(5).AddMinutes(30).ToString("dd MMM,yyyy hh:mm tt"), "Information");
                }
            }
            else 
            {
                // The objective branch applies the same start-time gate, but it does not set
                // TestId or Test_Course_ID.
                if (epoch > long.Parse(Current_Selected_Resource.start_date) * 1000)
                {
                    // This local variable hides the test_Series_Controls field, so the objective
                    // dialog is never stored in the field.
                    Test_Series_Controls test_Series_Controls = new Test_Series_Controls(
                        Current_Selected_Resource.title,
                        Current_Selected_Resource.state,
                        long.Parse(Current_Selected_Resource.is_reattempt),
                        Current_Selected_Resource.result_date,
                        long.Parse(Current_Selected_Resource.start_date),
                        long.Parse(Current_Selected_Resource.end_date),
                        ((sender as Grid).Children[0] as Shop_Resource_Viewer).Resource_Image.Source);
                    test_Series_Controls.View_Answers += Test_Series_Controls_View_Answers;
                    test_Series_Controls.Attempt_Now += Test_Series_Controls_Attempt_Now;
                    test_Series_Controls.View_Rank += Test_Series_Controls_View_Rank;
                    test_Series_Controls.Topmost = true;
                    test_Series_Controls.Owner = this;
                    Current_Open_Window = test_Series_Controls;
                    test_Series_Controls.ShowDialog();
                    Current_Open_Window = null;
                }
                else if (epoch < (long.Parse(Current_Selected_Resource.start_date) * 1000))
                {
                    MessageBox.Show("This test will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Selected_Resource.start_date)).AddHours(5).AddMinutes(30).ToString("dd MMM,yyyy hh:mm tt"), "Information");
                }
            }
        }

        /// <summary>
        /// Serves both actions of the subjective dialog's answer button. When the caption is
        /// "Upload", it picks a PDF and starts the upload worker. Any other caption opens the
        /// student's answer instead, either the local cached copy or the server link.
        /// </summary>
        private void Subjective_Test_Series_Controls_Upload_Answer(object sender, EventArgs e)
        {
            // Reads the current library selection; the folder handler below does the same with
            // Current_Selected_folder.
            Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;
            
            Button button = sender as Button;
            // The sender is expected to be a Button whose Content is a string; a non-Button sender
            // leaves button null and the Content access throws.
            if ((button.Content as string) == "Upload")
            {
                // Upload is offered only when upload_allowed is exactly "1" and the current time
                // is still before end_date (seconds × 1000).
                if (Current_Selected_Resource.upload_allowed == "1")
                {
                    double epoch;
                    DateTime dt = DateTime.Now;
                    dt = dt.ToUniversalTime();
                    TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    epoch = t.TotalMilliseconds;
                    if (epoch < long.Parse(Current_Selected_Resource.end_date) * 1000)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog
                        {
                            Filter = "PDF files (*.pdf)|*.pdf",
                            Title = "Select a PDF file"
                        };

                        // ShowDialog returns true only when a file was chosen. On cancel, the
                        // button's Content and Tag are set back to "Upload".
                        if (openFileDialog.ShowDialog() == true)
                        {
                            // Get the selected file path
                            filePath = openFileDialog.FileName;
                            // filePath is a shared field that the DoWork handler reads, so it must
                            // be set before the worker dialog is shown.
                            LoadingBackgroundWorker backgroundWorker = new LoadingBackgroundWorker(filePath, this);
                            backgroundWorker.Owner = this;
                            backgroundWorker.DoWork += Upload_Answer_From_Local_DoWork;
                            backgroundWorker.RunWorkerComplete += Upload_Answer_From_Local_RunWorkerComplete;
                            backgroundWorker.ShowDialog();
                        }
                        else
                        {
                            button.Content = "Upload";
                            button.Tag = "Upload";
                        }
                    }
                    else
                    {
                        MessageBox.Show("You can't Upload Now , Exam time Expire.", "Information");
                    }
                }
                else
                {
                    MessageBox.Show("You can't Upload Now", "Information");
                }
            }
            else
            {
                // An empty or "0" answers_by_student means the server holds no answer link, so the
                // copy cached by the upload step is shown, if it exists. If no cached file exists,
                // nothing opens, but upload_check is still set to true below.
                if (string.IsNullOrEmpty(Current_Selected_Resource.answers_by_student) || Current_Selected_Resource.answers_by_student == "0")
                {
                    // This path must match the one UploadFileToS3Async downloads into, e.g. TestId
                    // "12" gives …\CacheData\subjective_test_12.pdf under the local application
                    // data folder.
                    local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + "subjective_test_" + TestId + ".pdf";
                    if (File.Exists(local_url))
                    {
                        Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, local_url,false);
                        documentViewer.Topmost = true;
                        // The dashboard drops Topmost while the viewer is open, so the viewer can
                        // sit above it, and takes it back once the modal viewer closes.
                        this.Topmost = false;
                        documentViewer.Owner = this;
                        documentViewer.ShowDialog();
                        this.Topmost = true;
                    }
                } else
                {
                    // A stored answers_by_student value is passed straight to the viewer as the
                    // document location.
                    Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, Current_Selected_Resource.answers_by_student, true);
                    documentViewer.Topmost = true;
                    this.Topmost = false;
                    documentViewer.Owner = this;
                    documentViewer.ShowDialog();
                    this.Topmost = true;
                }
                App.upload_check = true;
            }
        }

        /// <summary>
        /// Same flow as Subjective_Test_Series_Controls_Upload_Answer, but reads the FileResult in
        /// Current_Selected_folder and starts Upload_Answer_From_Local_Folder_DoWork, which records
        /// the answer against the folder resource.
        /// </summary>
        private void Subjective_Test_Series_Controls_Upload_Answer_Folder(object sender, EventArgs e)
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;

            Button button = sender as Button;
            if ((button.Content as string) == "Upload")
            {
                if (Current_Selected_Resource.upload_allowed == "1")
                {
                    double epoch;
                    DateTime dt = DateTime.Now;
                    dt = dt.ToUniversalTime();
                    TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    epoch = t.TotalMilliseconds;
                    if (epoch < long.Parse(Current_Selected_Resource.end_date) * 1000)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog
                        {
                            Filter = "PDF files (*.pdf)|*.pdf",
                            Title = "Select a PDF file"
                        };

                        if (openFileDialog.ShowDialog() == true)
                        {
                            // Get the selected file path
                            filePath = openFileDialog.FileName;
                            LoadingBackgroundWorker backgroundWorker = new LoadingBackgroundWorker(filePath, this);
                            backgroundWorker.Owner = this;
                            backgroundWorker.DoWork += Upload_Answer_From_Local_Folder_DoWork;
                            backgroundWorker.RunWorkerComplete += Upload_Answer_From_Local_RunWorkerComplete;
                            backgroundWorker.ShowDialog();
                        }
                        else
                        {
                            button.Content = "Upload";
                            button.Tag = "Upload";
                        }
                    }
                    else
                    {
                        MessageBox.Show("You can't Upload Now , Exam time Expire.", "Information");
                    }
                }
                else
                {
                    MessageBox.Show("You can't Upload Now", "Information");
                }
            }
            else
            {
                if (string.IsNullOrEmpty(Current_Selected_Resource.answers_by_student) || Current_Selected_Resource.answers_by_student == "0")
                {
                    // The cache path uses the shared TestId, which Open_Test_Series_From_My_Folder
                    // sets when it opens an "st" resource.
                    local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + "subjective_test_" + TestId + ".pdf";
                    if (File.Exists(local_url))
                    {
                        Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, local_url, false);
                        documentViewer.Topmost = true;
                        this.Topmost = false;
                        documentViewer.Owner = this;
                        documentViewer.ShowDialog();
                        this.Topmost = true;
                    }
                }
                else
                {
                    Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, Current_Selected_Resource.answers_by_student, true);
                    documentViewer.Topmost = true;
                    this.Topmost = false;
                    documentViewer.Owner = this;
                    documentViewer.ShowDialog();
                    this.Topmost = true;
                }
                App.upload_check = true;
            }
        }

        /// <summary>
        /// Worker body for library uploads. It blocks on the async S3 upload with
        /// GetAwaiter().GetResult(), so the handler returns only after upload, caching and server
        /// recording finish. e.Result receives the URL, or null on failure; it stays unset if
        /// filePath is empty.
        /// </summary>
        private void Upload_Answer_From_Local_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string path = filePath;

            if (!String.IsNullOrEmpty(path))
            {
                string url = UploadFileToS3Async(path).GetAwaiter().GetResult(); 

                e.Result = url;
            }
        }

        /// <summary>
        /// Folder counterpart of Upload_Answer_From_Local_DoWork; the only difference is that it
        /// calls UploadFileToS3_FolderAsync.
        /// </summary>
        private void Upload_Answer_From_Local_Folder_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string path = filePath;

            if (!String.IsNullOrEmpty(path))
            {
                string url = UploadFileToS3_FolderAsync(path).GetAwaiter().GetResult();

                e.Result = url;
            }
        }

        /// <summary>
        /// Uploads the PDF at filePath to S3 and downloads it back from the CloudFront address into
        /// the local cache. It then records the URL on the server through
        /// UploadAnswerFromLocalAsync. Returns the CloudFront URL, or null when offline or when any
        /// step throws.
        /// </summary>
        public async Task<string> UploadFileToS3Async(string file)
        {
            // With no connection it shows a message and returns null before any credentials or
            // clients are created.
            if (!Helper.Check_Internet_Connection())
            {
                MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                return null;
            }
            var bucketRegion = App.clientdetails.S3_Region;
            var bucketName = App.clientdetails.Bucket_Name;
            var identityPoolRegion = App.clientdetails.Cognito_ID;

            // Example: appid "A", user id "7", TestId "3" and a millisecond stamp of 1000 give
            // "A/subjective_test_doc_user/7/3/7_1000_pdf.pdf". The stamp makes each upload a new
            // object key.
            var s3ObjectKey = $"{App.clientdetails.appid}/subjective_test_doc_user/{User_Profile_Details.id}/{TestId}/{User_Profile_Details.id}_{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}_pdf.pdf";

            try
            {
                // CognitoAWSCredentials is given Cognito_ID as its identity pool argument and the
                // S3 region as its region; the S3 client is disposed when the using block ends.
                var credentials = new CognitoAWSCredentials(identityPoolRegion, bucketRegion);
                using (var s3Client = new AmazonS3Client(credentials, bucketRegion))
                {
                    // FilePath in the request is the shared filePath field chosen in the picker,
                    // and ContentType marks the object as a PDF.
                    var transferUtilityRequest = new TransferUtilityUploadRequest
                    {
                        BucketName = bucketName,
                        Key = s3ObjectKey,
                        FilePath = filePath,
                        ContentType = "application/pdf",
                    };

                    var transferUtility = new TransferUtility(s3Client);
                    await transferUtility.UploadAsync(transferUtilityRequest);

                    string CloudURL = App.clientdetails.CloudFront_URL;
                    // The returned link is the CloudFront host from client details joined with the
                    // same object key, not a direct S3 address.
                    var newUrl = $"https://{CloudURL}/{s3ObjectKey}"; 
                    string local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + "subjective_test_" + TestId + ".pdf"; 
                    // Downloading the just-uploaded file overwrites subjective_test_{TestId}.pdf,
                    // the copy the view branch opens when the server has no answer link.
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadFile(newUrl, local_url);
                    }

                    // The server is told only after both the upload and the local download
                    // succeed; if either throws, the catch below runs and the server call is
                    // skipped.
                    await UploadAnswerFromLocalAsync(newUrl);

                    return newUrl; // Return the new URL
                }
            }
            catch (AmazonS3Exception ex)
            {
                // Both catch blocks react the same way: a generic message, App.upload_check set to
                // false, and a null result, which becomes the worker's e.Result.
                MessageBox.Show($"Answer Not Uploaded", "");
                App.upload_check = false;
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Answer Not Uploaded", "");
                App.upload_check = false;
                return null;
            }
        }

        /// <summary>
        /// Mirrors UploadFileToS3Async step for step, except that it records the URL through
        /// UploadAnswerFromLocal_FolderAsync, so the folder resource's attempt flag is the one
        /// updated.
        /// </summary>
        public async Task<string> UploadFileToS3_FolderAsync(string file)
        {
            if (!Helper.Check_Internet_Connection())
            {
                MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                return null;
            }
            var bucketRegion = App.clientdetails.S3_Region;
            var bucketName = App.clientdetails.Bucket_Name;
            var identityPoolRegion = App.clientdetails.Cognito_ID;

            var s3ObjectKey = $"{App.clientdetails.appid}/subjective_test_doc_user/{User_Profile_Details.id}/{TestId}/{User_Profile_Details.id}_{DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()}_pdf.pdf";

            try
            {
                var credentials = new CognitoAWSCredentials(identityPoolRegion, bucketRegion);
                using (var s3Client = new AmazonS3Client(credentials, bucketRegion))
                {
                    var transferUtilityRequest = new TransferUtilityUploadRequest
                    {
                        BucketName = bucketName,
                        Key = s3ObjectKey,
                        FilePath = filePath,
                        ContentType = "application/pdf",
                    };

                    var transferUtility = new TransferUtility(s3Client);
                    await transferUtility.UploadAsync(transferUtilityRequest);

                    string CloudURL = App.clientdetails.CloudFront_URL;
                    var newUrl = $"https://{CloudURL}/{s3ObjectKey}";
                    string local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + "subjective_test_" + TestId + ".pdf";
                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadFile(newUrl, local_url);
                    }

                    await UploadAnswerFromLocal_FolderAsync(newUrl);

                    return newUrl; // Return the new URL
                }
            }
            catch (AmazonS3Exception ex)
            {
                MessageBox.Show($"Answer Not Uploaded", "");
                App.upload_check = false;
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Answer Not Uploaded", "");
                App.upload_check = false;
                return null;
            }
        }

        /// <summary>
        /// Sends the course id, uploaded URL, TestId and user id to API_Manager.Subjective_test_api
        /// on a thread-pool thread, then reports the outcome on the window's dispatcher thread.
        /// </summary>
        private async Task UploadAnswerFromLocalAsync(string newUrl)
        {
            await Task.Run(() =>
            {
                // The selection is captured when the task starts; the attempt flag set below goes
                // on that captured resource.
                Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;
                var res = API_Manager.Subjective_test_api(Course_Details.course_detail.id, newUrl, TestId, User_Profile_Details.id);
                // Dispatcher.Invoke runs the message box and the attempt and upload_check updates
                // synchronously on the window's thread before the task completes.
                Dispatcher.Invoke(() =>
                {
                    if (res.status)
                    {
                        MessageBox.Show(res.message, "Information");
                        // attempt "1" marks the test as answered on the in-memory resource; on a
                        // failed response it is reset to "0" and upload_check is cleared.
                        Current_Selected_Resource.attempt = "1";
                        App.upload_check = true;
                    }
                    else
                    {
                        MessageBox.Show(res.message, "");
                        Current_Selected_Resource.attempt = "0";
                        App.upload_check = false;
                    }
                });
            });
        }

        /// <summary>
        /// Folder version of UploadAnswerFromLocalAsync; it updates attempt on the FileResult held
        /// in Current_Selected_folder.
        /// </summary>
        private async Task UploadAnswerFromLocal_FolderAsync(string newUrl)
        {
            await Task.Run(() =>
            {
                FileResult Current_Selected_Resource = Current_Selected_folder;
                var res = API_Manager.Subjective_test_api(Course_Details.course_detail.id, newUrl, TestId, User_Profile_Details.id);
                Dispatcher.Invoke(() =>
                {
                    if (res.status)
                    {
                        MessageBox.Show(res.message, "Information");
                        Current_Selected_Resource.attempt = "1";
                        App.upload_check = true;
                    }
                    else
                    {
                        MessageBox.Show(res.message, "");
                        Current_Selected_Resource.attempt = "0";
                        App.upload_check = false;
                    }
                });
            });
        }


        /// <summary>
        /// Completion handler wired to both upload workers; it has no body, so any result or
        /// outcome is handled inside the upload methods themselves.
        /// </summary>
        private void Upload_Answer_From_Local_RunWorkerComplete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Folder counterpart of Open_Test_Series_From_My_Library: same start-time gate, same
        /// dialogs, but it reads Current_Selected_folder and wires the _Folder handlers. sender
        /// must again be a Grid whose first child is a Shop_Resource_Viewer.
        /// </summary>
        private void Open_Test_Series_From_My_Folder(object sender)
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;
            double epoch;
            DateTime dt = DateTime.Now;
            dt = dt.ToUniversalTime();
            TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            epoch = t.TotalMilliseconds;

            if (Current_Selected_Resource.file_type == "st")
            {
                // Sets the shared TestId and Test_Course_ID used later by the folder upload and
                // view handlers.
                TestId = Current_Selected_Resource.id;
                Test_Course_ID = Course_Details.course_detail.id;
                if (epoch > long.Parse(Current_Selected_Resource.start_date) * 1000)
                {
                    test_Series_Controls = new Subjective_Test_Series_Controls(
                        Current_Selected_Resource.title,
                        Current_Selected_Resource.state,
                        long.Parse(Current_Selected_Resource.is_reattempt),
                        Current_Selected_Resource.result_date,
                        long.Parse(Current_Selected_Resource.start_date),
                        long.Parse(Current_Selected_Resource.end_date),
                        ((sender as Grid).Children[0] as Shop_Resource_Viewer).Resource_Image.Source,
                        Current_Selected_Resource.attempt);
                    test_Series_Controls.View_Answers += Subjective_Test_Series_Controls_View_Answers_Folder;
                    test_Series_Controls.Paper_click += Subjective_Test_Series_Controls_Paper_Click_Folder;
                    test_Series_Controls.Upload_Answer += Subjective_Test_Series_Controls_Upload_Answer_Folder;
                    test_Series_Controls.Show_result += Subjective_Test_Series_Controls_Test_Marks_Folder;
                    test_Series_Controls.Topmost = true;
                    test_Series_Controls.Owner = this;
                    Current_Open_Window = test_Series_Controls;
                    test_Series_Controls.ShowDialog();
                    Current_Open_Window = null;
                }
                else if (epoch < (long.Parse(Current_Selected_Resource.start_date) * 1000))
                {
                    MessageBox.Show("This test will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Selected_Resource.start_date)).AddHours(5).AddMinutes(30).ToString("dd MMM,yyyy hh:mm tt"), "Information");
                }
            }
            else
            {
                if (epoch > long.Parse(Current_Selected_Resource.start_date) * 1000)
                {
                    // As in the library version, a local variable is used here and the
                    // test_Series_Controls field is left unchanged.
                    Test_Series_Controls test_Series_Controls = new Test_Series_Controls(
                        Current_Selected_Resource.title,
                        Current_Selected_Resource.state,
                        long.Parse(Current_Selected_Resource.is_reattempt),
                        Current_Selected_Resource.result_date,
                        long.Parse(Current_Selected_Resource.start_date),
                        long.Parse(Current_Selected_Resource.end_date),
                        ((sender as Grid).Children[0] as Shop_Resource_Viewer).Resource_Image.Source);
                    // Objective-test events are routed to the Test_Series_Folder_ handlers rather
                    // than the library ones.
                    test_Series_Controls.View_Answers += Test_Series_Folder_Controls_View_Answers; 
                    test_Series_Controls.Attempt_Now += Test_Series_Folder_Controls_Attempt_Now;
                    test_Series_Controls.View_Rank += Test_Series_Folder_Controls_View_Rank;
                    test_Series_Controls.Topmost = true;
                    test_Series_Controls.Owner = this;
                    Current_Open_Window = test_Series_Controls;
                    test_Series_Controls.ShowDialog();
                    Current_Open_Window = null;
                }
                else if (epoch < (long.Parse(Current_Selected_Resource.start_date) * 1000))
                {
                    MessageBox.Show("This test will be available on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Selected_Resource.start_date)).AddHours(5).AddMinutes(30).ToString("dd MMM,yyyy hh:mm tt"), "Information");
                }
            }
        }

        /// <summary>
        /// Opens the subjective question paper for the library selection in a Web_Link_Viewer. An
        /// empty question string gives "File Not Found"; a null question is not equal to "" and is
        /// passed on to the viewer.
        /// </summary>
        private void Subjective_Test_Series_Controls_Paper_Click(object sender, EventArgs e)
        {
            Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;
            if (Current_Selected_Resource.question != "")
            {
                Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, Current_Selected_Resource.question,true);
                documentViewer.Topmost = true;
                // Topmost is handed to the modal viewer and restored to the dashboard once it
                // closes.
                this.Topmost = false;
                documentViewer.Owner = this;
                documentViewer.ShowDialog();
                this.Topmost = true;
            }
            else
            {
                MessageBox.Show("File Not Found", "Information");
            }
        }
        /// <summary>
        /// Folder counterpart of Subjective_Test_Series_Controls_Paper_Click, reading question and
        /// title from Current_Selected_folder.
        /// </summary>
        private void Subjective_Test_Series_Controls_Paper_Click_Folder(object sender, EventArgs e)
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;
            if (Current_Selected_Resource.question != "")
            {
                Web_Link_Viewer documentViewer = new Web_Link_Viewer(Current_Selected_Resource.title, Current_Selected_Resource.question,true);
                documentViewer.Topmost = true;
                this.Topmost = false;
                documentViewer.Owner = this;
                documentViewer.ShowDialog();
                this.Topmost = true;
            }
            else
            {
                MessageBox.Show("File Not Found", "Information");
            }
        }

        /// <summary>
        /// Opens an image resource from the library in an Image_Displayer, passing its remote
        /// file_url and a local cache path. Every exception in this method is caught and ignored,
        /// so a failure simply shows nothing.
        /// </summary>
        private void Open_Image_Displayer_From_My_Library()
        {
            try
            {
                Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;

                Recent_Resource_Name = Current_Selected_Resource.title;

                // Cache name pattern: {Recent_Book.id}_{course id}_{resource id}.png, e.g.
                // "5_9_40.png".
                string local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + Recent_Book.id + "_" + Course_Details.course_detail.id + "_" + Current_Selected_Resource.id + ".png";

                Image_Displayer resource_Displayer = new Image_Displayer(Recent_Resource_Name, Current_Selected_Resource.file_url, local_url);
                resource_Displayer.Topmost = true;
                resource_Displayer.Owner = this;

                Current_Open_Window = resource_Displayer;
                resource_Displayer.ShowDialog();
                Current_Open_Window = null;
            } catch
            {

            }
        }
        /// <summary>
        /// Folder version of the image opener. Its cache name leaves out the Recent_Book id, and it
        /// has no try/catch, so exceptions reach the caller.
        /// </summary>
        private void Open_Image_Displayer_From_My_folder()
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;

            Recent_Resource_Name = Current_Selected_Resource.title;

            // Cache name pattern: {course id}_{resource id}.png, e.g. "9_40.png".
            string local_url = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "CacheData" + "\\" + Course_Details.course_detail.id + "_" + Current_Selected_Resource.id + ".png";

            Image_Displayer image_Displayer = new Image_Displayer(Recent_Resource_Name, Current_Selected_Resource.file_url, local_url);
            image_Displayer.Topmost = true;
            image_Displayer.Owner = this;

            Current_Open_Window = image_Displayer;
            image_Displayer.ShowDialog();
            Current_Open_Window = null;
        }

        /// <summary>
        /// Builds an encrypted request for the server's HTML content page for the selected library
        /// resource and opens it in a Web_Link_Viewer with an empty title.
        /// </summary>
        private void Open_HTML_Content_Viewer_from_My_Library()
        {
            Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;

            // The payload carries the stored CST_ID setting under "jwt", plus the user and course
            // ids; keys are added before serialization, and their order in the JSON follows
            // Hashtable enumeration, which is not fixed.
            Hashtable payload = new Hashtable()
            {
                {"jwt", Settings.Default.CST_ID},
                {"user_id", User_Profile_Details.id},
                {"course_id", Course_Details.course_detail.id},
            };

            string s = Current_Selected_Resource.id;
            // name is the resource id with "_0_0" appended, e.g. id "42" gives "42_0_0"; title_id
            // is always "0" and type always "concept".
            payload.Add("name", s + "_0_0");

            payload.Add("title_id", "0");
            payload.Add("type", "concept");
            // The whole JSON payload is encrypted with Crypto.AES_ENCRYPT_FOR_PAYMENT, and the
            // result is appended to the URL as the data query value.
            string encrypt_body = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(payload));


            string url = API_Manager.BASE_WEB_URL + "web/Course/get_html_content?data=" + encrypt_body;

            Web_Link_Viewer documentViewer = new Web_Link_Viewer("", url, false);
            documentViewer.Topmost = true;
            this.Topmost = false;
            documentViewer.Owner = this;
            documentViewer.ShowDialog();
            this.Topmost = true;
        }
        /// <summary>
        /// Same request as Open_HTML_Content_Viewer_from_My_Library, built from the id of the
        /// FileResult in Current_Selected_folder.
        /// </summary>
        private void Open_HTML_Content_Viewer_from_My_Folder()
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;

            Hashtable payload = new Hashtable()
            {
                {"jwt", Settings.Default.CST_ID},
                {"user_id", User_Profile_Details.id},
                {"course_id", Course_Details.course_detail.id},
            };

            string s = Current_Selected_Resource.id;
            payload.Add("name", s + "_0_0");

            payload.Add("title_id", "0");
            payload.Add("type", "concept");
            string encrypt_body = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(payload));


            string url = API_Manager.BASE_WEB_URL + "web/Course/get_html_content?data=" + encrypt_body;

            Web_Link_Viewer documentViewer = new Web_Link_Viewer("", url, false);
            documentViewer.Topmost = true;
            this.Topmost = false;
            documentViewer.Owner = this;
            documentViewer.ShowDialog();
            this.Topmost = true;
        }

        /// <summary>
        /// Opens a library web-link resource in a Web_Link_Viewer after URL-decoding its title and
        /// address. The viewer is tracked in Current_Open_Window while open.
        /// </summary>
        private void Open_Web_Link_From_My_Library()
        {
            Shop_Course_Content Current_Selected_Resource = Current_Selected_Stream;

            // Recent_Resource_Name keeps the decoded title, e.g. "Unit%201" becomes "Unit 1".
            Recent_Resource_Name = HttpUtility.UrlDecode(Current_Selected_Resource.title);

            string file_Url = HttpUtility.UrlDecode(Current_Selected_Resource.file_url);
            if (file_Url.Contains("https#//"))
            {
                file_Url = file_Url.Replace("https#//", "https://");
            }
            Web_Link_Viewer resource_Displayer = new Web_Link_Viewer(Recent_Resource_Name, file_Url, false);
            resource_Displayer.Topmost = true;
            resource_Displayer.Owner = this;

            Current_Open_Window = resource_Displayer;
            resource_Displayer.ShowDialog();
            Current_Open_Window = null;
        }
        /// <summary>
        /// Folder counterpart of Open_Web_Link_From_My_Library, reading title and file_url from
        /// Current_Selected_folder.
        /// </summary>
        private void Open_Web_Link_From_My_Folder()
        {
            FileResult Current_Selected_Resource = Current_Selected_folder;

            Recent_Resource_Name = HttpUtility.UrlDecode(Current_Selected_Resource.title);

            string file_Url = HttpUtility.UrlDecode(Current_Selected_Resource.file_url);
            if (file_Url.Contains("https#//"))
            {
                file_Url = file_Url.Replace("https#//", "https://");
            }
            Web_Link_Viewer resource_Displayer = new Web_Link_Viewer(Recent_Resource_Name, file_Url, false);
            resource_Displayer.Topmost = true;
            resource_Displayer.Owner = this;

            Current_Open_Window = resource_Displayer;
            resource_Displayer.ShowDialog();
            Current_Open_Window = null;
        }

        /// <summary>
        /// Decides whether the selected library video may play and resolves its address into the
        /// shared Current_Playing_Video_URL field. It then starts Video_Player_Stater_DoWork
        /// through a LoadingBackgroundWorker. Each gate that fails shows a message and returns
        /// before the worker is created.
        /// </summary>
        private void Play_Video_Through_From_My_Library()
        {
            Shop_Course_Content Current_Shop_Resource = Current_Selected_Stream;

            // The stored file_url is the starting value; for types 5, 0 and 7 it is replaced by
            // the meta-info link, and for types 4 and 1 it may be turned into a YouTube watch
            // address.
            Current_Playing_Video_URL = Current_Shop_Resource.file_url;
            bool is_live;
            DateTimeOffset dateTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Shop_Resource.start_date));
            dateTime = dateTime.AddHours(5);
            dateTime = dateTime.AddMinutes(30);

            // is_live is true only when is_live is exactly "1".
            is_live = Current_Shop_Resource.is_live == "1" ? true : false;

            // live_status "2" ends playback for every video_type except "1", "7" and "9". Example:
            // type "9" with status "2" passes here. If it is not live, the block below still
            // rejects it; if it is live, it continues.
            if (Current_Shop_Resource.live_status == "2")
            {
                if (Current_Shop_Resource.video_type != "1" && Current_Shop_Resource.video_type != "7" && Current_Shop_Resource.video_type != "9")
                {
                    MessageBox.Show("Live class has ended.", "Information");
                    return;
                }
            }
                // This block applies only to non-live resources whose type is neither "1" nor "7".
                if (!is_live && Current_Shop_Resource.video_type != "1" && Current_Shop_Resource.video_type != "7")
            {
                // live_status "0" with a real start_date means the class has not started;
                // start_date "0" skips this message.
                if (Current_Shop_Resource.live_status == "0" && Current_Shop_Resource.start_date != "0")
                {
                    // The comparison is between UTC instants: DateTime.Now is converted with the
                    // local offset. A start time already in the past gets a message without a
                    // date.
                    if (DateTimeOffset.FromUnixTimeSeconds(long.Parse(Current_Shop_Resource.start_date)) < DateTime.Now)
                    {
                        MessageBox.Show("Live class has not yet started.", "");
                        return;
                    }
                    else
                    {
                        // For a future start, live_on is preferred and start_date is used when
                        // live_on is blank. The instant is shifted by 5 h 30 min before formatting
                        // as "dd-MMM-yyyy hh:mm tt".
                        MessageBox.Show("Live class has not yet started. Will be live on " + DateTimeOffset.FromUnixTimeSeconds(long.Parse(string.IsNullOrWhiteSpace(Current_Shop_Resource.live_on) ? Current_Shop_Resource.start_date : Current_Shop_Resource.live_on)).AddHours(5).AddMinutes(30).ToString("dd-MMM-yyyy hh:mm tt"), "Information");
                        return;
                    }
                }
                else if (Current_Shop_Resource.live_status == "2")

                {
                    // A second ended check for non-live resources with status "2"; because types
                    // "1" and "7" never enter this block, type "9" is the one it can stop.
                    if (Current_Shop_Resource.video_type != "7" && Current_Shop_Resource.video_type != "1")
                    {
                    MessageBox.Show("Live class has ended.", "Information");
                        return;

                    }

                }
            }

            // Types "5", "0" and "7" do not use file_url directly: the playable link is fetched
            // from the resource's meta info and replaces Current_Playing_Video_URL.
            if (Current_Shop_Resource.video_type == "5" || Current_Shop_Resource.video_type == "0" || Current_Shop_Resource.video_type == "7")
            {
                        // The request passes the resource id, the course_id and tile_id from its
                        // payload, and the kind "video"; a null payload would throw here.
                        var res = API_Manager.Get_Resource_Meta_Info(Current_Shop_Resource.id, Current_Shop_Resource.payload.course_id, Current_Shop_Resource.payload.tile_id, "video");

                if (res.status)
                {
                    var data = (res.data as Resource_Meta_Info);
                    string url = data.link;
                    Current_Playing_Video_URL = url;
                }
                else
                {
                    // On a failed lookup: online with a message containing "logged" forces a
                    // logout; offline shows a connection message; online with any other message
                    // returns silently.
                    if (Helper.Check_Internet_Connection())
                    {

                        if (res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(res.message, "");
                            Forced_Log_Out();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                    }
                    // Every failed lookup returns here, so the player is never started without a
                    // resolved link.
                    return;
                }

            }
            else
            if (Current_Shop_Resource.video_type == "4" || Current_Shop_Resource.video_type == "1")
            {
                if (!Current_Playing_Video_URL.Contains("youtube"))
                {
                    Current_Playing_Video_URL = "https://www.youtube.com/watch?v=" + Current_Playing_Video_URL;
                }
            }

            // Only type "7" resources under appid "427" or "89" get the validity window check, and
            // only when with_validity is 1.
            if (Current_Shop_Resource.video_type == "7" && (App.clientdetails.appid == "427" || App.clientdetails.appid == "89"))
            {
                double epoch;
                DateTime dt = DateTime.Now;
                dt = dt.ToUniversalTime();
                TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                epoch = t.TotalMilliseconds;
                if (Current_Shop_Resource.with_validity == 1)
                {
                    // The window is inclusive at both ends, with validity_start_date and
                    // validity_end_date in seconds; outside it, with_validity_message is shown and
                    // playback stops.
                    if (epoch >= long.Parse(Current_Shop_Resource.validity_start_date) * 1000 && epoch <= long.Parse(Current_Shop_Resource.validity_end_date) * 1000)
                    {
                    }
                    else
                    {
                        MessageBox.Show(Current_Shop_Resource.with_validity_message, "");
                        return;
                    }
                }
            }

            // The worker is built with no file path. Its DoWork and completion handlers are
            // Video_Player_Stater_DoWork and Video_Player_Stater_RunWorkerComplete.
            LoadingBackgroundWorker backgroundWorker = new LoadingBackgroundWorker();
            backgroundWorker.Owner = this;
            backgroundWorker.DoWork += Video_Player_Stater_DoWork;
            backgroundWorker.RunWorkerComplete += Video_Player_Stater_RunWorkerComplete;

            // Show is used here, where the upload paths use ShowDialog.
            backgroundWorker.Show();
        }
    }
}
