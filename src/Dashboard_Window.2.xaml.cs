/*
 * Loads a course's details and handles clicks on the resources, folders and combo courses shown
 * inside the dashboard's book viewer. Course details come either from an in-memory cache keyed by
 * course ID and parent course ID, or from an API call made on a LoadingBackgroundWorker thread.
 * The UI is then built on the dispatcher, and the viewer's events are wired back to the handlers
 * here. Each click first checks whether the item is unlocked and the course is purchased, and
 * offers to add a free course or buy a paid one. Otherwise it opens the item by its file_type
 * code, or moves one layer deeper through Hit_API_And_Change_Layer. Fields such as Current_Layer,
 * Selected_Tile, Recent_Book, Parent_Book and Combo_Course carry state between these handlers, so
 * each handler must set them before it starts the worker that reads them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Models;

namespace WelneNia
{
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Runs as the DoWork handler of a LoadingBackgroundWorker. The cache lookup and the API
        /// call happen on the worker thread, and everything that touches controls is passed to
        /// Dispatcher.Invoke. Book_Refreshed is cleared first so it is false while the details
        /// load.
        /// </summary>
        private void Get_Book_Details_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            Book_Refreshed = false;
            var res = new API_Response { status = false };
            // The cache key is the pair (course ID, parent course ID), with 0 as the parent when
            // Combo_Course is false. For example, course 12 opened on its own only matches an
            // entry with parent 0. Course 12 opened from combo 5 matches parent 5, so the two are
            // cached separately. int.Parse throws if either id is not numeric.
            var pre_data = App.Cache_Management.Course_Details_Cache_List.Where(x => x.Course_ID == int.Parse(Recent_Book.id) && x.Parent_Course_ID == (Combo_Course ? int.Parse(Parent_Book.id) : 0)).FirstOrDefault();
            if (pre_data == null)
            {
                // Nothing is cached for this pair, so the details are fetched from the API with
                // the same course and parent IDs used for the key.
                res = API_Manager.Get_Cources_Details(int.Parse(Recent_Book.id), Combo_Course ? int.Parse(Parent_Book.id) : 0);
            }
            else
            {
                // A cache hit is wrapped in a successful API_Response so the dispatcher code below
                // treats cached and fetched data the same way.
                res.status = true;
                res.data = pre_data.Course_Details_Data;
            }

            // All reads and writes of WPF controls (Tiles_Area, Page_Heading and the viewers)
            // happen inside this delegate because the worker thread cannot access them.
            Dispatcher.Invoke(() =>
            {
                if (res.status == true)
                {
                    if (res.data != null)
                    {
                        // The response data is cast with as, so data of another type gives a null
                        // Course_Details, and the member accesses below then throw.
                        Course_Details = res.data as Models.Course_Details_Data;
                        // Only a fresh API result is added to the cache, so opening the same
                        // course again does not create duplicate entries.
                        if (pre_data == null)
                            App.Cache_Management.Course_Details_Cache_List.Add(new Course_Details_Cache
                            {
                                Course_ID = int.Parse(Recent_Book.id),
                                Parent_Course_ID = Combo_Course ? int.Parse(Parent_Book.id) : 0,
                                Course_Details_Data = Course_Details
                            });
                        // The shop tiles are drawn before the viewers are created, so Tiles_Area
                        // already has children when the first tile is clicked automatically below.
                        Display_Shop_Course_Tiles();
                        // Builds the path of the cached cover image under the user's local
                        // application data folder. For id 42 this is ...\CacheData\Course_42.png.
                        // The code does not check whether the file exists before passing the path
                        // to the viewers.
                        String Local_Image_URL = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\Course_" + Recent_Book.id + ".png";

                        Dispatcher.Invoke(() =>
                        {
                            // Two viewers are built from the same details, and the is_purchased ==
                            // "1" result is passed for both boolean parameters. Only
                            // book_Displayer gets the full set of click handlers; book_Displayer1
                            // is wired only for PDF clicks.
                            book_Displayer = new Partial_View.Book_Details_Viewer(Course_Details, Local_Image_URL, Course_Details.course_detail.is_purchased == "1", Course_Details.course_detail.is_purchased == "1");
                            book_Displayer1 = new Partial_View.Book_Details_Viewer(Course_Details, Local_Image_URL, Course_Details.course_detail.is_purchased == "1", Course_Details.course_detail.is_purchased == "1");

                            // When the course has a header image, the cover is resized to a wide
                            // 390 by 220 area with a 5-pixel margin. MinWidth is reset to 0 so the
                            // image can shrink below its earlier minimum.
                            if (!string.IsNullOrEmpty(Course_Details.course_detail.desc_header_image))
                            {
                                book_Displayer.Book_Image.Margin = new Thickness(5);
                                book_Displayer.Book_Image.Height = 220;
                                book_Displayer.Book_Image.Width = 390;
                                book_Displayer.Book_Image.MinWidth = 0;
                                book_Displayer.Book_Image.MaxHeight = 230;
                            }
                            
                            // These subscriptions connect the viewer's events to the handlers in
                            // this class, such as the resource, folder, combo, purchase and
                            // load-more handlers below.
                            book_Displayer.Add_To_Library_Click += this.Book_Displayer_Add_To_Library_Click;
                            book_Displayer.Resource_Click += this.Book_Displayer_Resource_Click;
                            book_Displayer.Combo_Click += this.Book_Displayer_Combo_Click;
                            book_Displayer.folder_Click += this.Book_Displayer_folder_Click;
                            book_Displayer.Purchase_Course_Click += this.Book_Displayer_Purchase_Course_Click;
                            book_Displayer.Load_More_Data += this.Book_Displayer_Load_More_Data;
                            book_Displayer.folder_Resource_Click += this.Book_Displayer_Folder_Resource_Click;
                            book_Displayer.pdfResourceClick += this.Book_Displayer_pdfResourceClick;
                            book_Displayer1.pdfResourceClick += this.Book_Displayer_pdfResourceClick;
                            Is_New_Window = true;
                        });

                        try
                        {
                            // Book_Refreshed is true only around the automatic click on the first
                            // tile and is set back to false right after it. If the course has no
                            // tiles, it stays true.
                            Book_Refreshed = true;
                            // When tiles exist, both viewers take the current heading as their
                            // Tag, and the first tile's button is clicked in code to open its
                            // content at once. Any exception is swallowed, for example when the
                            // first child is not a Button.
                            if (Course_Details.tiles.Count > 0)
                            {
                                book_Displayer.Tag = Page_Heading.Text;
                                try
                                {
                                    // The second viewer's Tag is set in its own try block so a
                                    // failure there does not stop the first tile from being
                                    // clicked.
                                    book_Displayer1.Tag = Page_Heading.Text;
                                }
                                catch
                                {
                                }

                                (Tiles_Area.Children[0] as System.Windows.Controls.Button).PerformClick();
                                Book_Refreshed = false;
                            }
                        }
                        catch
                        {
                        }
                        
                    }

                    else
                        MessageBox.Show(res.message, "", MessageBoxButton.OK);
                }
                else
                {
                    // On a failed response, the internet connection is checked first, and a lost
                    // connection gets a generic message. Otherwise, only messages containing
                    // "logged" (case-insensitive) are shown, and they also force a logout. Any
                    // other failure shows nothing.
                    if (!Helper.Check_Internet_Connection())
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                    }
                    else
                    {
                        if (res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(res.message, "", MessageBoxButton.OK);
                            Forced_Log_Out();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handles a click on a file listed inside a folder. The sender is expected to be a Grid
        /// whose first child is a Shop_Resource_Viewer tagged with a FileResult. The whole body is
        /// in try/catch, so a wrong sender or tag, or a parse error, ends the handler silently.
        /// </summary>
        private void Book_Displayer_Folder_Resource_Click(object sender, EventArgs e)
        {
            try
            {
                var cont = "";
                var Shop_course_content = (((sender as Grid).Children[0] as Controls.Shop_Resource_Viewer).Tag as Models.FileResult);
                // isDayWiseValidate "0" stops the click with an unlock-time message. The file_type
                // code becomes a label: for example, "3" gives "This Video will be unlocked at:"
                // followed by isValidDateForVideo. Codes outside 1 to 12 leave the label empty.
                if (Shop_course_content.isDayWiseValidate == "0")
                {
                    if (Shop_course_content.file_type == "1")
                    {
                        cont = "Pdf";
                    }
                    else if (Shop_course_content.file_type == "2")
                    {
                        cont = "PPT";
                    }
                    else if (Shop_course_content.file_type == "3")
                    {
                        cont = "Video";
                    }
                    else if (Shop_course_content.file_type == "4")
                    {
                        cont = "Epub";
                    }
                    else if (Shop_course_content.file_type == "5")
                    {
                        cont = "Document";
                    }
                    else if (Shop_course_content.file_type == "6")
                    {
                        cont = "Image";
                    }
                    else if (Shop_course_content.file_type == "7")
                    {
                        cont = "Concept";
                    }
                    else if (Shop_course_content.file_type == "8")
                    {
                        cont = "Link";
                    }
                    else if (Shop_course_content.file_type == "9")
                    {
                        cont = "UConcept";
                    }
                    else if (Shop_course_content.file_type == "10")
                    {
                        cont = "Uvideos";
                    }
                    else if (Shop_course_content.file_type == "11")
                    {
                        cont = "ULink";
                    }
                    else if (Shop_course_content.file_type == "12")
                    {
                        cont = "UFCard";
                    }
                    MessageBox.Show("This " + cont + " will be unlocked at:" + Shop_course_content.isValidDateForVideo, "", MessageBoxButton.OK);

                    return;
                }

                // A locked item in an unpurchased course cannot open. An empty or non-positive mrp
                // counts as a free course, and the user is offered to add it to the library. Any
                // other price offers a purchase. A non-numeric mrp makes double.Parse throw, which
                // the outer catch swallows.
                if (Course_Details.course_detail.is_purchased == "0" && Shop_course_content.is_locked == "1" && Course_Details.course_detail.is_purchased == "0" && Shop_course_content.is_locked == "1")
                {
                    if ((string.IsNullOrWhiteSpace(Course_Details.course_detail.mrp) || double.Parse(Course_Details.course_detail.mrp) <= 0))
                    {
                        if (MessageBox.Show("To access the content of this course you have to add the course to your library.\nDo you want to add this free course to your library?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                        {
                            Book_Displayer_Add_To_Library_Click(book_Displayer, null);
                        }
                    }
                    else
                    {
                        if (MessageBox.Show("To access the content of this course you have to purchase this course.\nDo you want to purchase this course now?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                        {
                            Book_Displayer_Purchase_Course_Click(book_Displayer, null);
                        }
                    }
                    return;
                }
                // The FileResult is stored in Current_Selected_folder because the *_From_My_Folder
                // openers read it from that field rather than from a parameter.
                Current_Selected_folder = (((sender as Grid).Children[0] as Controls.Shop_Resource_Viewer).Tag as Models.FileResult);
                Current_Stream_Id = Current_Selected_folder.id;

                // Dispatches by file_type. "3" and "10" both play video, "8" and "11" both open a
                // web link, and "t" and "st" both open a test series with the clicked Grid. Other
                // codes, such as "2", "4", "5", "9" and "12", do nothing here.
                switch (Current_Selected_folder.file_type)
                {
                    case "1":
                        {
                            Open_PDF_Viewer_From_My_Folder();
                            break;
                        }
                    case "3":
                        {
                            Play_Video_Through_From_My_Folder();
                            break;
                        }

                    case "6":
                        {
                            Open_Image_Displayer_From_My_folder();
                            break;
                        }

                    case "7":
                        {
                            Open_HTML_Content_Viewer_from_My_Folder();
                            break;
                        }

                    case "8":
                        {
                            Open_Web_Link_From_My_Folder();
                            break;
                        }

                    case "10":
                        {
                            Play_Video_Through_From_My_Folder();
                            break;
                        }

                    case "11":
                        {
                            Open_Web_Link_From_My_Folder();
                            break;
                        }

                    case "13":
                        {
                            Play_Audio_From_My_Folder();
                            break;
                        }

                    case "t":
                        {
                            Open_Test_Series_From_My_Folder(sender);
                            break;
                        }

                    case "st":
                        {
                            Open_Test_Series_From_My_Folder(sender);
                            break;
                        }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Handles a click on a subfolder. is_Folder_Click is set whether or not the course is
        /// purchased. For a purchased course, the tile area is cleared and collapsed, and the
        /// current folder moves into Parent_folder. Parent_folder holds one level only and is
        /// overwritten on each step down. An unpurchased course gets the same add-or-buy prompt as
        /// the other handlers.
        /// </summary>
        private void Book_Displayer_folder_Click(object sender, EventArgs e)
        {
            is_Folder_Click = true;
            if (Course_Details.course_detail.is_purchased == "1")
            {
                Tiles_Area.Children.Clear();
                Grid_Row_Tiles_Area.Height = new GridLength(0);
                Parent_folder = Recent_folder;
                var res = (((sender as Grid).Children[0]) as Controls.Shop_Resource_Viewer);
                if (res != null && res.Tag is FolderResult)
                {
                    // Combo_Course is also set here, so a later cache lookup in
                    // Get_Book_Details_From_API_DoWork will use Parent_Book as the parent key.
                    Recent_folder = res.Tag as FolderResult;
                    Combo_Course = true;
                    Page_Heading.Text = Recent_folder.title;
                    // App.folder_id must be set before the worker starts, because
                    // Get_Folder_Details_From_API_DoWork parses it for the API call.
                    App.folder_id = Recent_folder.id;
                    Is_New_Window = true;
                    // The worker window is shown with Show rather than ShowDialog, so this handler
                    // returns while the folder is still loading.
                    LoadingBackgroundWorker temp = new LoadingBackgroundWorker() { Owner = this };
                    temp.DoWork += Get_Folder_Details_From_API_DoWork;
                    temp.RunWorkerComplete += Get_Folder_Details_From_API_RunWorkerComplete;
                    temp.Show();
                }
            }
            else
            {
                if ((string.IsNullOrWhiteSpace(Course_Details.course_detail.mrp) || double.Parse(Course_Details.course_detail.mrp) <= 0))
                {
                    if (MessageBox.Show("To access the content of this course you have to add the course to your library.\nDo you want to add this free course to your library?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                    {
                        Book_Displayer_Add_To_Library_Click(book_Displayer, null);
                    }
                }
                else
                {
                    if (MessageBox.Show("To access the content of this course you have to purchase this course.\nDo you want to purchase this course now?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                    {
                        Book_Displayer_Purchase_Course_Click(book_Displayer, null);
                    }
                }
            }
        }

        /// <summary>
        /// Left empty because the folder DoWork handler already loads its result into the UI.
        /// </summary>
        private void Get_Folder_Details_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the worker thread. It requests the folder using the current course id, the
        /// selected tile's id and revert_api, App.folder_id, and the fixed arguments 1 and 0. A
        /// null response leaves the UI unchanged.
        /// </summary>
        private void Get_Folder_Details_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            Book_Refreshed = false;
            var res = new API_Response { status = false };
            res = API_Manager.Get_Folder_Details(int.Parse(Course_Details.course_detail.id), int.Parse(Selected_Tile.id), Selected_Tile.revert_api, int.Parse(App.folder_id), 1, 0);

            if (res != null)
            {
                // The response must be converted into the class's typed data before the UI loader
                // reads it, so the loader sees this folder's content rather than the previous one.
                Convert_Course_Master_Sub_Data_To_Respective_Type(res);

                Load_Data_To_UI_After_Getting_Shop_Courses();
            }
        }

        /// <summary>
        /// Handles the viewer's request for more data, and does nothing once
        /// Is_Page_Loading_Completed is true. Page_Loaded_Type 1 reloads shop content through the
        /// content worker with the search box visible. Type 2 hides the search box and moves a
        /// layer using the skip value stored in revert_api.
        /// </summary>
        private void Book_Displayer_Load_More_Data(object sender, EventArgs e)
        {
            if (!Is_Page_Loading_Completed)
            {
                if (book_Displayer.Page_Loaded_Type == 1)
                {
                    Shop_Course_Search.Visibility = Visibility.Visible;
                    // Selected_Tile is taken from the viewer before either path runs, because the
                    // content worker and the skip-layer parsing both read it.
                    Selected_Tile = book_Displayer.Loaded_With_Tile;
                    Is_Loading_More_Data = true;
                    LoadingBackgroundWorker temp = new LoadingBackgroundWorker() { Owner = Window.GetWindow(this) };
                    temp.DoWork += Get_Shop_Coruse_Content_Worker_DoWork;
                    temp.RunWorkerComplete += Get_Shop_Coruse_Content_Worker_RunWorkerComplete;
                    temp.Show();
                }
                else if (book_Displayer.Page_Loaded_Type == 2)
                {
                    Shop_Course_Search.Visibility = Visibility.Hidden;
                    Selected_Tile = book_Displayer.Loaded_With_Tile;
                    Is_Loading_More_Data = true;
                    // revert_api holds a skip layer after its first '#'. For example, "x#2" gives
                    // 2. A value without '#' makes the index throw, and nothing here catches it.
                    int Skip_Layer = int.Parse(Selected_Tile.revert_api.Split("#", StringSplitOptions.None)[1]);
                    Hit_API_And_Change_Layer(Skip_Layer);
                }
            }
        }
        
        /// <summary>
        /// Starts a purchase. It encrypts the user and course data into a payment URL, shows the
        /// payment window modally, and, if that window reports Need_Reset_Data, shows a success
        /// dialog. The sender must be a Book_Details_Viewer for the success steps; the handlers
        /// here pass book_Displayer.
        /// </summary>
        private void Book_Displayer_Purchase_Course_Click(object sender, EventArgs e)
        {
            // This app id shows its own modal message box instead of a payment flow and returns
            // early.
            if (App.clientdetails.appid == "308")
            {
                var temp1 = new RennolixMessageBox() { Topmost = true };
                temp1.ShowDialog();
                return;
            }

            // The Hashtable is serialized by Json.NET into a flat JSON object with these keys.
            // device_type is added only for the two app ids that also use the alternate buy-now
            // URL below.
            var req = new Hashtable();
            req.Add("jwt", WelneNia.Properties.Settings.Default.CST_ID);
            req.Add("user_id", User_Profile_Details.id);
            req.Add("course_id", book_Displayer.Course_Details.course_detail.id);
            req.Add("name", User_Profile_Details.name);
            req.Add("email", User_Profile_Details.email);
            req.Add("mobile", User_Profile_Details.mobile);
            req.Add("version", App.Version);
            if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
            {
                req.Add("device_type", "2");
            }
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(req);


            string Payment_URL = "";


            // The JSON string is encrypted and placed in the data query parameter. The base URL
            // drops its "data_model/" segment so the payment page path is appended to the site
            // root.
            string Encrypted_Data = Crypto.AES_ENCRYPT_FOR_PAYMENT(jsonString);
            if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
            {
                Payment_URL = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "website/buy_now/window_buy_course/" + book_Displayer.Course_Details.course_detail.id + "/?data=" + Encrypted_Data;
            }
            else
            {
                Payment_URL = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "web/Payment/paymentwindow?data=" + Encrypted_Data;
            }
            // The dashboard's Topmost is turned off while each modal child window is open and
            // turned back on afterwards, so the child is not hidden behind the dashboard.
            Payment_Window payment_window = new Payment_Window(Payment_URL) { Topmost = true };
            Topmost = false;
            payment_window.Owner = this;
            payment_window.ShowDialog();
            Topmost = true;

            if (payment_window.Need_Reset_Data)
            {
                Payment_Success paymetn_Request_Sent = new Payment_Success((sender as Partial_View.Book_Details_Viewer).Course_Details.course_detail.title);
                paymetn_Request_Sent.Go_To_My_Library += Payment_Success_Go_To_My_Library;
                paymetn_Request_Sent.Topmost = true;
                this.Topmost = false;
                paymetn_Request_Sent.Owner = this;
                paymetn_Request_Sent.ShowDialog();
                this.Topmost = true;

                // A false result from the success dialog pops the current display and reapplies
                // the shop filters. A true or null result reloads the UI as a purchased course.
                if (paymetn_Request_Sent.DialogResult == false)
                {
                    Display_Windows.Pop();
                    Shop_Filters_Apply_Filter_Clicked(null, null);
                }
                else
                {
                    Purchasing_Or_Adding_Course_Finished_UI_Loading(sender as Partial_View.Book_Details_Viewer);
                }

            }
        }

        /// <summary>
        /// Opens the library by calling the library tile's mouse-down handler directly, with null
        /// event arguments.
        /// </summary>
        private void Payment_Success_Go_To_My_Library(object sender, EventArgs e)
        {
            Grid_My_Library_MouseDown(My_Library, null);
        }

        /// <summary>
        /// Handles a click on a course inside a combo. For a purchased combo, the current book
        /// becomes Parent_Book and the clicked Course_Data becomes Recent_Book, with Combo_Course
        /// set to true. These three values form the cache key in Get_Book_Details_From_API_DoWork,
        /// so they must be set before the worker starts.
        /// </summary>
        private void Book_Displayer_Combo_Click(object sender, EventArgs e)
        {
            if (Course_Details.course_detail.is_purchased == "1")
            {
                Parent_Book = Recent_Book;
                var res = (((sender as Grid).Children[0]) as Controls.Shop_Resource_Viewer);
                if (res != null && res.Tag is Course_Data)
                {
                    Recent_Book = res.Tag as Course_Data;
                    Combo_Course = true;
                    Page_Heading.Text = Recent_Book.title;
                    Is_New_Window = true;
                    LoadingBackgroundWorker temp = new LoadingBackgroundWorker() { Owner = this };
                    temp.DoWork += Get_Book_Details_From_API_DoWork;
                    temp.RunWorkerComplete += Get_Book_Details_From_API_RunWorkerComplete;
                    temp.Show();
                }
            }
            else
            {
                if ((string.IsNullOrWhiteSpace(Course_Details.course_detail.mrp) || double.Parse(Course_Details.course_detail.mrp) <= 0))
                {
                    if (MessageBox.Show("To access the content of this course you have to add the course to your library.\nDo you want to add this free course to your library?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                    {
                        Book_Displayer_Add_To_Library_Click(book_Displayer, null);
                    }
                }
                else
                {
                    if (MessageBox.Show("To access the content of this course you have to purchase this course.\nDo you want to purchase this course now?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                    {
                        Book_Displayer_Purchase_Course_Click(book_Displayer, null);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a click on a course resource. Senders that are not a Grid are ignored. Unlike
        /// the folder handler there is no outer try/catch, so a wrong child or tag type throws
        /// here.
        /// </summary>
        private void Book_Displayer_Resource_Click(object sender, EventArgs e)
        {
            if (sender is Grid)
            {
                int skip_layer = 0;
                try
                {
                    // Reads the skip layer from the selected tile's revert_api. A missing tile, or
                    // a value without '#' or not numeric, is swallowed and leaves 0.
                    skip_layer = int.Parse(Selected_Tile.revert_api.Split("#", StringSplitOptions.None)[1]);
                }
                catch
                {
                }
                string xm;
                // After a back navigation, the layer comes from Current_Layer and the back_button
                // flag is cleared so it applies only once. Otherwise the layer comes from
                // Course_Master_Data.layer.
                if (back_button)
                {
                    xm = Current_Layer.ToString();
                    back_button = false;
                }

                else
                {
                    xm = Course_Master_Data.layer;
                }
                var cont = "";
                var Shop_course_content = (((sender as Grid).Children[0] as Controls.Shop_Resource_Viewer).Tag as Models.Shop_Course_Content);
                // Same unlock-time check as in the folder handler: isDayWiseValidate "0" shows the
                // label for the file_type code and the unlock time, then stops.
                if (Shop_course_content.isDayWiseValidate == "0")
                {
                    if (Shop_course_content.file_type == "1")
                    {
                        cont = "Pdf";
                    }
                    else if (Shop_course_content.file_type == "2")
                    {
                        cont = "PPT";
                    }
                    else if (Shop_course_content.file_type == "3")
                    {
                        cont = "Video";
                    }
                    else if (Shop_course_content.file_type == "4")
                    {
                        cont = "Epub";
                    }
                    else if (Shop_course_content.file_type == "5")
                    {
                        cont = "Document";
                    }
                    else if (Shop_course_content.file_type == "6")
                    {
                        cont = "Image";
                    }
                    else if (Shop_course_content.file_type == "7")
                    {
                        cont = "Concept";
                    }
                    else if (Shop_course_content.file_type == "8")
                    {
                        cont = "Link";
                    }
                    else if (Shop_course_content.file_type == "9")
                    {
                        cont = "UConcept";
                    }
                    else if (Shop_course_content.file_type == "10")
                    {
                        cont = "Uvideos";
                    }
                    else if (Shop_course_content.file_type == "11")
                    {
                        cont = "ULink";
                    }
                    else if (Shop_course_content.file_type == "12")
                    {
                        cont = "UFCard";
                    }
                    MessageBox.Show("This " + cont + " will be unlocked at:" + Shop_course_content.isValidDateForVideo, "", MessageBoxButton.OK);

                    return;
                }

                // && binds tighter than ||, so this reads as: the item is locked and the course
                // unpurchased, and the layer is 3 by either Current_Layer or xm.
                if (Current_Layer == 3 && Course_Details.course_detail.is_purchased == "0" && Shop_course_content.is_locked == "1" || xm == "3" && Course_Details.course_detail.is_purchased == "0" && Shop_course_content.is_locked == "1")
                {
                    if ((string.IsNullOrWhiteSpace(Course_Details.course_detail.mrp) || double.Parse(Course_Details.course_detail.mrp) <= 0))
                    {
                        if (MessageBox.Show("To access the content of this course you have to add the course to your library.\nDo you want to add this free course to your library?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                        {
                            Book_Displayer_Add_To_Library_Click(book_Displayer, null);
                        }
                    }
                    else
                    {
                        if (MessageBox.Show("To access the content of this course you have to purchase this course.\nDo you want to purchase this course now?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                        {
                            Book_Displayer_Purchase_Course_Click(book_Displayer, null);
                        }
                    }
                    return;
                }
                // At layer 3, or when the tile skips straight to layer 3, the item is content and
                // opens directly. Otherwise it is a subject or topic, and the next layer is loaded
                // for it.
                if (Current_Layer == 3 || skip_layer == 3)
                {
                    // Current_Selected_Stream must be set before the switch, because each
                    // *_From_My_Library opener reads it rather than taking a parameter.
                    Current_Selected_Stream = (((sender as Grid).Children[0] as Controls.Shop_Resource_Viewer).Tag as Models.Shop_Course_Content);
                    Current_Stream_Id = Current_Selected_Stream.id;

                    switch (Current_Selected_Stream.file_type)
                    {
                        case "1":
                            {
                                // PDF
                                Open_PDF_Viewer_From_My_Library();
                                break;
                            }
                        case "3":
                            {
                                // VIDEO
                                Play_Video_Through_From_My_Library();
                                break;
                            }
                        case "6":
                            {
                                // IMAGE
                                Open_Image_Displayer_From_My_Library();
                                break;
                            }
                        case "7":
                            {
                                Open_HTML_Content_Viewer_from_My_Library();
                                break;
                            }
                        case "8":
                            {
                                // Web Link
                                Open_Web_Link_From_My_Library();
                                break;
                            }

                        case "10":
                            {
                                Play_Video_Through_From_My_Library();
                                break;
                            }

                        case "11":
                            {
                                // Web Link
                                Open_Web_Link_From_My_Library();
                                break;
                            }

                        case "13":
                            {
                                Play_Audio_From_My_Library();
                                break;
                            }

                        case "t":
                            {
                                Open_Test_Series_From_My_Library(sender);
                                break;
                            }

                        case "st":
                            {
                                Open_Test_Series_From_My_Library(sender);
                                break;
                            }

                    }
                }
                else
                {
                    // The clicked item becomes Current_Selected_Resource, whose id and title
                    // Hit_API_And_Change_Layer reads to pick the next layer.
                    Current_Selected_Resource = (((sender as Grid).Children[0] as Controls.Shop_Resource_Viewer).Tag as Models.Shop_Course_Content);
                    Current_Resource_ID = Current_Selected_Resource.id;

                    Is_New_Window = true;
                    Hit_API_And_Change_Layer(skip_layer);
                }
            }
        }

        /// <summary>
        /// Plays the selected library audio in a modal Audio_Player. Its URL is also stored in
        /// Current_Playing_Video_URL.
        /// </summary>
        private void Play_Audio_From_My_Library()
        {

            var temp = Current_Selected_Stream;
            Current_Playing_Video_URL = temp.file_url;
            Audio_Player video_Player = new Audio_Player(temp.title, Current_Playing_Video_URL, "hello", temp.thumbnail_url) { Topmost = true, Owner = this };
            video_Player.ShowDialog();

        }

        /// <summary>
        /// Same as the library audio player, but reads the item from Current_Selected_folder.
        /// </summary>
        private void Play_Audio_From_My_Folder()
        {
            var temp = Current_Selected_folder;
            Current_Playing_Video_URL = temp.file_url;
            Audio_Player video_Player = new Audio_Player(temp.title, Current_Playing_Video_URL, "hello", temp.thumbnail_url) { Topmost = true, Owner = this };
            video_Player.ShowDialog();
        }

        /// <summary>
        /// Sets the heading and the subject and topic IDs for the next layer, then loads that
        /// layer. Skip values 0, 1 and 2 each lead to a different path, described below.
        /// </summary>
        private void Hit_API_And_Change_Layer(int skip_layer)
        {
            Page_Heading.Text = Current_Selected_Resource.title;

            switch (skip_layer)
            {
                // With skip 0, a click at layer 0 picks a subject and goes to layer 2. Any other
                // layer picks a topic and goes to layer 3, keeping the earlier subject. For
                // example: at layer 0, id "7" gives subject 7, topic 0, layer 2. A following click
                // on id "15" gives topic 15, layer 3.
                case 0:
                    {
                        if (Current_Layer == 0)
                        {
                            Selected_Subject_ID = int.Parse(Current_Selected_Resource.id);
                            Selected_Topic_ID = 0;
                            Current_Layer = 2;
                        }
                        else
                        {
                            Selected_Topic_ID = int.Parse(Current_Selected_Resource.id);
                            Current_Layer = 3;
                        }
                        break;
                    }

                // Skip 1 has no subject level: the clicked id becomes the topic and the view goes
                // straight to layer 3.
                case 1:
                    {
                        Selected_Subject_ID = 0;
                        Selected_Topic_ID = int.Parse(Current_Selected_Resource.id);
                        Current_Layer = 3;
                        break;
                    }

                // Skip 2 treats the clicked id as the subject, clears the topic, and goes straight
                // to layer 3.
                case 2:
                    {
                        Selected_Subject_ID = int.Parse(Current_Selected_Resource.id);
                        Selected_Topic_ID = 0;
                        Current_Layer = 3;
                        break;
                    }
            }

            // Any other skip value, such as 3, changes no IDs or layer and starts no load. This
            // worker is shown with ShowDialog, so the caller waits until the layer data has
            // loaded.
            if (skip_layer == 0 || skip_layer == 1 || skip_layer == 2)
            {
                LoadingBackgroundWorker temp = new LoadingBackgroundWorker(this) { Owner = this };
                temp.DoWork += Change_Layer_Data_From_API_DoWork;
                // Completion reuses the shop content worker's handler, so both the content load
                // and the layer change finish through the same UI update.
                temp.RunWorkerComplete += Get_Shop_Coruse_Content_Worker_RunWorkerComplete;
                temp.ShowDialog();
            }
        }

        /// <summary>
        /// Downloads the selected library PDF to Temp_PDF_File_Path and shows a progress window.
        /// The completion handler continues from there. The link is URL-decoded first, and a blank
        /// link stops with a message before any window opens.
        /// </summary>
        private void Open_PDF_Viewer_From_My_Library()
        {
            Recent_Resource_Name = Current_Selected_Stream.title;
            chat_Save_PDF = false;
            PDF_Downloading_Link = HttpUtility.UrlDecode(Current_Selected_Stream.file_url);

            if (string.IsNullOrWhiteSpace(PDF_Downloading_Link))
            {
                MessageBox.Show("No PDF Data found.", "Information", MessageBoxButton.OK);
                return;
            }

            PDF_Downloader_And_Displayer = new Loading_With_Progress();
            PDF_Downloader_And_Displayer.Owner = this;
            PDF_Downloader_And_Displayer.Topmost = true;
            // The progress window opens non-modally before the download starts, so the progress
            // events can update it while this method returns.
            PDF_Downloader_And_Displayer.Show();

            // DownloadFileAsync returns at once. Both handlers are attached before the call so
            // that no progress or completion event is missed.
            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(PDF_Downloading_Link), Temp_PDF_File_Path);
            }
        }

        /// <summary>
        /// Same download flow as the library PDF opener, but reads the title and link from
        /// Current_Selected_folder.
        /// </summary>
        private void Open_PDF_Viewer_From_My_Folder()
        {
            Recent_Resource_Name = Current_Selected_folder.title;
            chat_Save_PDF = false;
            PDF_Downloading_Link = HttpUtility.UrlDecode(Current_Selected_folder.file_url);

            if (string.IsNullOrWhiteSpace(PDF_Downloading_Link))
            {
                MessageBox.Show("No PDF Data found.", "Information", MessageBoxButton.OK);
                return;
            }
            PDF_Downloader_And_Displayer = new Loading_With_Progress();
            PDF_Downloader_And_Displayer.Owner = this;
            PDF_Downloader_And_Displayer.Topmost = true;
            PDF_Downloader_And_Displayer.Show();

            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += Client_DownloadProgressChanged;
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(PDF_Downloading_Link), Temp_PDF_File_Path);
            }
        }
    }
}
