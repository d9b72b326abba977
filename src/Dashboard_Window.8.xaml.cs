/*
 * Drives the dashboard's navigation between course details, the My Library lists, coupons, the
 * side menu and web-backed pages, swapping one view at a time into Display_Area. Views that
 * support Back are pushed onto the Display_Windows stack with a snapshot of the tile buttons and
 * the current book or folder state, and Back_Button_MouseDown returns to the entry beneath and
 * restores that state. Menu entries such as the library tabs, coupons, downloads and book store
 * clear the stack and tiles first, so each starts a new navigation root. Several network calls run
 * inside LoadingBackgroundWorker DoWork handlers or are followed by Dispatcher.Invoke before
 * controls are touched. Payment and test pages receive their user parameters as encrypted JSON in
 * a URL's data query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Models;
using System.Collections;
using Newtonsoft.Json;
using System.Web;
using WelneNia.Partial_View;
using System.Windows.Documents;
using RestSharp;
using System.ComponentModel;
using System.Timers;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2;
using Control = System.Windows.Controls.Control;
using WelneNia.Controls;
using TextBox = System.Windows.Controls.TextBox;
using static WelneNia.LocalDatabase;
using Image = System.Windows.Controls.Image;
using System.Windows.Threading;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon;



namespace WelneNia
{
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Fetches one course's details by numeric id and shows them as shop tiles plus two detail
        /// viewers. The API call runs on the calling thread, and control access goes through
        /// Dispatcher.Invoke. int.Parse throws on a non-numeric id before any request is made.
        /// </summary>
        private void Get_direct_course_details(string id_c)
        {
            Book_Refreshed = false;
            API_Response res = new API_Response { status = false };
            res = API_Manager.Get_Cources_Details(int.Parse(id_c), 0);
            Dispatcher.Invoke(() =>

            {
                if (res.status)
                {
                    if (res.data != null)
                    {
                        Course_Details = res.data as Course_Details_Data;
                        Display_Shop_Course_Tiles();
                        string Local_Image_URL = null;
                        // This inner Invoke is already on the dispatcher thread, so it runs
                        // synchronously and both viewers exist before the tile click below.
                        Dispatcher.Invoke(() =>
                       
                        {
                            // Both viewers get the same data, and the purchased test ("1" means
                            // purchased) is passed twice. Only the first viewer gets the full set
                            // of handlers; the second reports only PDF resource clicks.
                            // Local_Image_URL is null for both.
                            book_Displayer = new Book_Details_Viewer(Course_Details, Local_Image_URL, Course_Details.course_detail.is_purchased == "1", (Course_Details.course_detail.is_purchased == "1"), Course_Details.course_detail.desc_header_image);
                            book_Displayer1 = new Book_Details_Viewer(Course_Details, Local_Image_URL, Course_Details.course_detail.is_purchased == "1", (Course_Details.course_detail.is_purchased == "1"), Course_Details.course_detail.desc_header_image);

                            book_Displayer.Add_To_Library_Click += Book_Displayer_Add_To_Library_Click;
                            book_Displayer.Resource_Click += Book_Displayer_Resource_Click;
                            book_Displayer.Combo_Click += Book_Displayer_Combo_Click;
                            book_Displayer.Purchase_Course_Click += Book_Displayer_Purchase_Course_Click;
                            book_Displayer.Load_More_Data += Book_Displayer_Load_More_Data;
                            book_Displayer.pdfResourceClick += Book_Displayer_pdfResourceClick;

                            book_Displayer1.pdfResourceClick += Book_Displayer_pdfResourceClick;

                            // The heading is kept in Tag because Back_Button_MouseDown reads a
                            // view's Tag to restore Page_Heading when that view is shown again.
                            book_Displayer.Tag = Page_Heading.Text;
                            book_Displayer1.Tag = Page_Heading.Text;
                            Is_New_Window = true;


                        });
                        // The catch covers an empty tile area, a first child that is not a
                        // Button, or a throwing click handler; in that case no tile is selected
                        // and the refresh flag is cleared.
                        try
                        {
                            // Book_Refreshed is true only while the first tile's click runs, since
                            // PerformClick raises the click synchronously.
                            Book_Refreshed = true;
                            ((Tiles_Area.Children[0]) as Button).PerformClick();
                            Book_Refreshed = false;
                        }
                        catch
                        {
                            Book_Refreshed = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(res.message);
                    }
                }
                else
                {
                    // On failure with a working connection, the message is shown and the user
                    // forced out only when it contains "logged" in any letter case. Other online
                    // failures show nothing. Without a connection, a fixed notice is shown
                    // instead.
                    if (Helper.Check_Internet_Connection())
                    {
                        if (res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(res.message);
                            Forced_Log_Out();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                    }
                }
            });
        }

        /// <summary>
        /// Opens a loading dialog that fetches the PDF list for the clicked resource. The clicked
        /// Button's Tag is handed to the worker as Shop_Course_Content, and a Tag of any other type
        /// reaches the worker as null. The completion handler is empty.
        /// </summary>
        private void Book_Displayer_pdfResourceClick(object sender, EventArgs e)
        {

            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(((sender as Button).Tag) as Shop_Course_Content, this);
            loadingBackgroundWorker.DoWork += Pdfresourceclick_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Pdfresourceclick_RunWorkerComplete;
            loadingBackgroundWorker.ShowDialog();
        }

        private void Pdfresourceclick_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs as the worker's DoWork and reads the content back from the worker's border member.
        /// Book_Refreshed is set to true here and is not cleared. A null content or a null response
        /// skips the load and leaves the PDF view as it was.
        /// </summary>
        private void Pdfresourceclick_DoWork(object sender, DoWorkEventArgs e)
        {
            Book_Refreshed = true;
            var ShopContent = (sender as LoadingBackgroundWorker).border as Shop_Course_Content;

            if (ShopContent != null)
            {
                

                API_Response UIupdate = API_Manager.Get_PDf_List_Api(ShopContent.id);

                if (UIupdate != null)
                {
                    Is_New_Window = true;
                    // Convert_pdf_data runs before Load_pdf_data_after_getting, in that order, on
                    // the response just fetched.
                    Convert_pdf_data(UIupdate);
                    Load_pdf_data_after_getting();
                }
            }
            


            
        }

        /// <summary>
        /// While the security message is visible, a press only hides it. Otherwise, if homemenu is
        /// false, My Library is opened first and the flag is set, and then a stack entry is popped
        /// only if more than one exists.
        /// </summary>
        private void Back_Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Security_Message_Area.Visibility != Visibility.Visible)
            {
                if (!homemenu)
                {
                    Grid_My_Library_MouseDown(null, null);
                    homemenu = true;
                }
                if (Display_Windows.Count > 1)
                {

                    
                    // The top entry is the view now shown, so it is discarded. The entry beneath
                    // is popped only to read it and is then pushed back as the new top. Example:
                    // stack [A, B, C] showing C becomes [A, B] showing B.
                    Window_History last_window = Display_Windows.Pop();
                    last_window = Display_Windows.Pop();
                    Display_Area.Children.Clear();
                    Page_Heading.Text = (last_window.Display_Window as UserControl).Tag as string;

                    Display_Windows.Push(last_window);
                    Display_Area.Children.Add(last_window.Display_Window);
                    back_button = true;
                    // Every saved field is restored, book and folder alike, so an entry that set
                    // only one kind restores the other kind with whatever value the entry holds.
                    Selected_Tile = last_window.Selected_Tile;
                    Current_Layer = last_window.Current_Layer;
                    Parent_Book = last_window.Parent_Book;
                    Recent_Book = last_window.Recent_Book;
                    Parent_folder = last_window.Parent_folder1;
                    Recent_folder = last_window.Recent_folder1;
                    // Saved tile buttons are re-added and the tile row is shown at height 40. An
                    // entry with no saved buttons collapses the row to 0.
                    if (last_window.Tile_Buttons.Count > 0)
                    {
                        Tiles_Area.Children.Clear();
                        foreach (var button in last_window.Tile_Buttons)
                        {
                            Tiles_Area.Children.Add(button);

                        }
                        Grid_Row_Tiles_Area.Height = new GridLength(40);

                    }
                    else
                    {
                        Grid_Row_Tiles_Area.Height = new GridLength(0);

                    }
                    var firstCategories = Main_Categories.FirstOrDefault();

                    // Filters and tabs are rebuilt only when this pop reaches the root entry, and
                    // the heading decides which set applies. On Home, a first main category with
                    // app_hide "1" collapses the preferences box. The exam boxes also collapse
                    // when that category's first top-level child (parent_id "0") is hidden, and
                    // only that first match is checked.
                    if (Display_Windows.Count == 1)
                    {
                        if (Page_Heading.Text == "Home")
                        {
                            if (firstCategories.app_hide == "1")
                            {

                                Prefrences_combo_box.Visibility = Visibility.Collapsed;

                                foreach (var m in All_Categories)
                                {
                                    if (m.master_id == firstCategories.id && m.parent_id == "0")
                                    {
                                        if (m.app_hide == "1")
                                        {
                                            Exam_Type_combo_box.Visibility = Visibility.Collapsed;
                                            Exams_combo_box.Visibility = Visibility.Collapsed;
                                        }
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // When the first category is not hidden, Hide_Top_Filters runs
                                // first and the three combo boxes are then shown again.
                                Hide_Top_Filters();
                                Exams_combo_box.Visibility = Visibility.Visible;
                                Prefrences_combo_box.Visibility = Visibility.Visible;
                                Exam_Type_combo_box.Visibility = Visibility.Visible;

                            }


                            Shop_Course_Search.Visibility = Visibility.Visible;
                        }
                        // On My Library, the Paid and Free tabs are collapsed only for app id 531.
                        // The Batch tab is shown unless Bottom_menu.batch_course is "0".
                        if (Page_Heading.Text == "My Library")
                        {
                            Hide_Top_Filters();
                            if (App.clientdetails.appid == "531")
                            {
                                Paid_Cources.Visibility = Visibility.Collapsed;
                                Free_Cources.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                Paid_Cources.Visibility = Visibility.Visible;
                                Free_Cources.Visibility = Visibility.Visible;
                            }
                            if (Bottom_menu.batch_course == "0")
                            {
                                Batch_Cources.Visibility = Visibility.Collapsed;

                            }
                            else
                            {
                                Batch_Cources.Visibility = Visibility.Visible;
                            }

                        }
                        // At the root entry there is nothing below to return to, so Back is
                        // hidden.
                        Back_Button.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                Security_Message_Area.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Splits My_Library_Data into the batch, free and paid lists that the three library tab
        /// handlers display. The lists are cleared first, so repeated calls do not add duplicates.
        /// </summary>
        private void Differentiate_Free_Paid_and_Paid_Course()
        {
            My_Library_Batch_Course_list.Clear();
            My_Library_Free_Course_List.Clear();
            My_Library_Paid_Course_List.Clear();
            My_Library_Data.ForEach(x =>
            {
                // Batch membership wins over price, so a batch course is never also free or paid.
                // A null batch_id converts to 0. mrp is read as an invariant-culture number, so
                // "499.50" is a price. Example: batch_id "3", mrp "499" goes to batch; "0", "" goes
                // to free; "0", "499" goes to paid.
                if (Convert.ToInt32(x.batch_id) > 0)
                {
                    My_Library_Batch_Course_list.Add(x);
                }
                else if ((string.IsNullOrWhiteSpace(x.mrp)) || (double.Parse(x.mrp, System.Globalization.CultureInfo.InvariantCulture) <= 0))
                {
                    My_Library_Free_Course_List.Add(x);
                }
                else
                {
                    My_Library_Paid_Course_List.Add(x);
                }
            });
        }

        /// <summary>
        /// The Paid tab handler. The Free and Batch handlers below differ only in the tab and list
        /// they use. The reset clears the stack, so the list pushed here becomes the only entry and
        /// Back stays hidden. A bottom border of 5 marks the selected tab against 4 for the others.
        /// </summary>
        private void Paid_Cources_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Free_Paid_Batch_Buttons();

            Paid_Cources.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Layer = 0;
            Page_Heading.Text = "My Library";
            Display_Book_List_In_My_Library(My_Library_Paid_Course_List);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        private void Free_Cources_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Free_Paid_Batch_Buttons();
            Free_Cources.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Layer = 0;
            Page_Heading.Text = "My Library";
            Display_Book_List_In_My_Library(My_Library_Free_Course_List);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        private void Batch_Cources_Click(object sender, MouseButtonEventArgs e)
        {
            Reset_Free_Paid_Batch_Buttons();
            Batch_Cources.BorderThickness = new Thickness(0, 0, 0, 5);
            Current_Layer = 0;
            Page_Heading.Text = "My Library";
            Display_Book_List_In_My_Library(My_Library_Batch_Course_list);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        /// <summary>
        /// Clears the navigation stack and tile buttons, forces a garbage collection, and sets
        /// every library tab's underline to 4 so the caller can thicken the selected one.
        /// </summary>
        private void Reset_Free_Paid_Batch_Buttons()
        {
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Paid_Cources.BorderThickness = new Thickness(0, 0, 0, 4);
            Free_Cources.BorderThickness = new Thickness(0, 0, 0, 4);
            Batch_Cources.BorderThickness = new Thickness(0, 0, 0, 4);
        }

        /// <summary>
        /// Shows a course list as a new navigation entry. The third argument is true only when the
        /// caller passed the batch list object itself, because the test compares references, not
        /// contents. Handlers are attached before the viewer is pushed and displayed.
        /// </summary>
        private void Display_Book_List_In_My_Library(List<Course_Data> Library_Book_List)
        {
            Current_Package_List = Library_Book_List;
            book_List_Viewer = new Book_Package_List_Viewer(Library_Book_List, true, Current_Package_List == My_Library_Batch_Course_list);
            book_List_Viewer.Book_Click += Book_List_Viewer_Book_Click;
            book_List_Viewer.Extend_Validity_Click += Book_List_Viewer_Extend_Validity_Click;
            book_List_Viewer.Remove_Course_From_Library += Book_List_Viewer_Remove_Course_From_Library;

            Dispatcher.Invoke(() =>
            {
                // The Tag carries the heading that Back_Button_MouseDown restores for this view.
                book_List_Viewer.Tag = Page_Heading.Text;
            });
            Add_And_Manage_Window_and_Tile(book_List_Viewer);
        }

        /// <summary>
        /// Extends a library course's validity through a payment web page. Nothing happens unless
        /// the sender is a My_Course_Item_Box whose Tag is Course_Data. That course becomes
        /// Recent_Book and Parent_Book is cleared.
        /// </summary>
        private void Book_List_Viewer_Extend_Validity_Click(object sender, EventArgs e)
        {
            var book = sender as My_Course_Item_Box;
            if (book != null)
            {
                if (book.Tag is Course_Data)
                {
                    Recent_Book = (book.Tag as Course_Data);
                    Parent_Book = null;
                    Hashtable Shop_Course_Query_Params = new Hashtable();
                    Shop_Course_Query_Params.Add("jwt", Properties.Settings.Default.CST_ID);
                    Shop_Course_Query_Params.Add("user_id", User_Profile_Details.id);
                    Shop_Course_Query_Params.Add("course_id", Recent_Book.id);
                    Shop_Course_Query_Params.Add("name", User_Profile_Details.name);
                    Shop_Course_Query_Params.Add("email", User_Profile_Details.email);
                    Shop_Course_Query_Params.Add("mobile", User_Profile_Details.mobile);
                    Shop_Course_Query_Params.Add("version", App.Version);
                    // Only app ids 38 and 74 send device_type and use the buy_now route, which
                    // carries the clicked course's id in its path.
                    if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
                    {
                        Shop_Course_Query_Params.Add("device_type", "2");
                    }

                    // The parameter table is serialized to JSON, encrypted, and placed in the
                    // URL's data query. App ids 38 and 74 drop "data_model/" from the base URL.
                    // Example: for course id 12 the path ends in
                    // "website/buy_now/window_buy_course/12/?data=" followed by the encrypted
                    // text.
                    string Decrypted_Data = JsonConvert.SerializeObject(Shop_Course_Query_Params);

                    string Final_URL = "";



                    string Encrypted_Query_Data = Crypto.AES_ENCRYPT_FOR_PAYMENT(Decrypted_Data);
                    if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
                    {
                        Final_URL = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "website/buy_now/window_buy_course/" + Recent_Book.id + "/?data=" + Encrypted_Query_Data;
                    }
                    else
                    {
                        Final_URL = API_Manager.BASE_WEB_URL + "web/Payment/extend_payment_window?data=" + Encrypted_Query_Data;
                    }
                    // The dashboard gives up Topmost while the modal payment window is open so the
                    // child stays in front. It takes Topmost back after ShowDialog returns.
                    Payment_Window child = new Payment_Window(Final_URL);
                    child.Topmost = true;
                    this.Topmost = false;
                    child.Owner = this;
                    child.ShowDialog();
                    this.Topmost = true;
                    // When the payment window reports Need_Reset_Data, a success dialog is shown
                    // with the course title. My Library is then reloaded with My_Library as the
                    // sender.
                    if (child.Need_Reset_Data == true)
                    {
                        Payment_Success payment = new Payment_Success(Recent_Book.title);
                        payment.Topmost = true;
                        this.Topmost = false;
                        payment.Owner = this;
                        payment.ShowDialog();
                        this.Topmost = true;


                        Grid_My_Library_MouseDown(My_Library, null);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a history entry for a new view and shows it. The entry holds the Button children
        /// of Tiles_Area as they are at the time of the call (other children are skipped), plus the
        /// selected tile, layer and book state. Back is shown only when an entry lies below the new
        /// one.
        /// </summary>
        private void Add_And_Manage_Window_and_Tile(UIElement book_List_Viewer)
        {
            Display_Area.Children.Clear();
            List<Button> Buttons = new List<Button>();
            foreach (var control in Tiles_Area.Children)
            {
                if (control is Button)
                {
                    Buttons.Add(control as Button);
                }
            }
            Display_Windows.Push(new Window_History
            {
                Tile_Buttons = Buttons,
                Display_Window = book_List_Viewer,
                Selected_Tile = Selected_Tile,
                Current_Layer = Current_Layer,
                Parent_Book = Parent_Book,
                Recent_Book = Recent_Book
            });
            if (Display_Windows.Count == 1 || Display_Windows.Count == 0)
            {
                Back_Button.Visibility = Visibility.Hidden;

            }
            else
            {
                Back_Button.Visibility = Visibility.Visible;
            }
            Display_Area.Children.Add(book_List_Viewer);
        }
       
        /// <summary>
        /// The folder counterpart of Add_And_Manage_Window_and_Tile. It records Parent_folder and
        /// Recent_folder instead of the book fields and manages Back and the display the same way.
        /// </summary>
        private void Add_And_Manage_Folder_and_Tile(UIElement book_List_Viewer)
        {

           
            Display_Area.Children.Clear();

            List<Button> Buttons = new List<Button>();

            foreach (var control in Tiles_Area.Children)
            {
                if (control is Button)
                {
                    Buttons.Add(control as Button);
                }
            }


            Window_History window_History = new Window_History
            {
                Tile_Buttons = Buttons,
                Display_Window = book_List_Viewer,
                Selected_Tile = Selected_Tile,
                Current_Layer = Current_Layer,
                Parent_folder1 = Parent_folder,
                Recent_folder1 = Recent_folder
            };

            Display_Windows.Push(window_History);
            if (Display_Windows.Count == 1 || Display_Windows.Count == 0)
            {
                Back_Button.Visibility = Visibility.Hidden;

            }
            else
            {
                Back_Button.Visibility = Visibility.Visible;
            }
            Display_Area.Children.Add(book_List_Viewer);
        }

        /// <summary>
        /// Closing the dashboard saves the cache to local storage and then shuts down the whole
        /// application, not only this window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.Cache_Management.Save_Data_To_Local();
            Application.Current.Shutdown();
        }

        private void Filter_Button_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The filter control lives inside the context menu's template, so it is found with
        /// FindName against the menu. Resetting languages and subscribing Apply happen only when
        /// Is_Registered returns false, so repeated Loaded events do not add the handler again.
        /// </summary>
        private void Shop_Filter_Context_Menu_Loaded(object sender, RoutedEventArgs e)
        {
            ControlTemplate ct = Shop_Filter_Context_Menu.Template;
            Shop_Filters = ct.FindName("Shop_Filter_Control", Shop_Filter_Context_Menu) as Shop_Filters;
            if (!Shop_Filters.Is_Registered())
            {
                Shop_Filters.Reset_Filter_Selection(shop_Filter_Languages);
                Shop_Filters.Apply_Filter_Clicked += Shop_Filters_Apply_Filter_Clicked;
            }
        }

        /// <summary>
        /// Sets the shop refresh flag and then reloads the filtered course list inside the loading
        /// dialog's DoWork. The completion handler is empty.
        /// </summary>
        private void Shop_Filters_Apply_Filter_Clicked(object sender, EventArgs e)
        {
            Is_Shop_Book_Refreshing_Needed = true;
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(this);
            loadingBackgroundWorker.DoWork += SHop_Filter_Applying_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += SHop_Filter_Applying_RunWorkerComplete;
            loadingBackgroundWorker.ShowDialog();
        }

        private void SHop_Filter_Applying_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void SHop_Filter_Applying_DoWork(object sender, DoWorkEventArgs e)
        {
            Get_Course_List_With_Filters();
        }
        /// <summary>
        /// Opens the test-creation web page with the same encrypted-parameter pattern as payments,
        /// but without a course id or version. "data_model/" is removed from the base URL. The
        /// window is modal with the same Topmost handoff, and the security message is hidden after
        /// it closes.
        /// </summary>
        private void Grid_Create_Test_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Hashtable CreateTestQueryParams = new Hashtable();
            CreateTestQueryParams.Add("jwt", Properties.Settings.Default.CST_ID);
            CreateTestQueryParams.Add("user_id", User_Profile_Details.id);
            CreateTestQueryParams.Add("name", User_Profile_Details.name);
            CreateTestQueryParams.Add("email", User_Profile_Details.email);
            CreateTestQueryParams.Add("mobile", User_Profile_Details.mobile);

            string DecryptedData = JsonConvert.SerializeObject(CreateTestQueryParams);

            string EncryptedData = Crypto.AES_ENCRYPT_FOR_PAYMENT(DecryptedData);

            string FinalURL = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "web/Test/create_test_window?data=" + EncryptedData;

            Create_Test_Window Create_Test = new Create_Test_Window(FinalURL);
            Create_Test.Topmost = true;
            this.Topmost = false;
            Create_Test.Owner = this;
            Create_Test.ShowDialog();
            this.Topmost = true;

            Security_Message_Area.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Sets the side menu's item visibility from the Left_menu flags: "0" collapses an item and
        /// "1" shows it. Any other value leaves that item as it was. Downloads follows
        /// App.Downloads, where "1" shows the item and any other value collapses it.
        /// </summary>
        private void Side_Context_Menu_Loaded(object sender, RoutedEventArgs e)
        {
            ControlTemplate ct = Side_Context_Menu.Template;
            Side_Menu_Control = ct.FindName("Side_Menu", Side_Context_Menu) as Side_Menu;
            Side_Menu_Control.Visibility = Visibility.Visible;
            try
            {
                if (Left_menu.coursetransfer == "0")
                {
                    Side_Menu_Control.Grid_Course_Transfer_Selected.Visibility = Visibility.Collapsed;

                }
                if (Left_menu.coursetransfer == "1")
                {
                    Side_Menu_Control.Grid_Course_Transfer_Selected.Visibility = Visibility.Visible;

                }

                if ((Left_menu.purchasehistory == "0"))
                {
                    Side_Menu_Control.Grid_Purchase_History_Selected.Visibility = Visibility.Collapsed;

                }
                if ((Left_menu.purchasehistory == "1"))
                {
                    Side_Menu_Control.Grid_Purchase_History_Selected.Visibility = Visibility.Visible;
                }
                if ((Left_menu.coupon == "0"))
                {
                    Side_Menu_Control.Grid_Coupon.Visibility = Visibility.Collapsed;
                }
                if ((Left_menu.coupon == "1"))
                {
                    Side_Menu_Control.Grid_Coupon.Visibility = Visibility.Visible;
                }
                if ((Left_menu.book_store == "0"))
                {
                    Side_Menu_Control.Grid_bookstore.Visibility = Visibility.Collapsed;

                }
                if ((Left_menu.book_store == "1"))
                {
                    Side_Menu_Control.Grid_bookstore.Visibility = Visibility.Visible;
                }
                if (App.Downloads == "1")
                {

                    Side_Menu_Control.Donwload_Options.Visibility = Visibility.Visible;
                }
                else
                {
                    Side_Menu_Control.Donwload_Options.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception)
            {

                // If reading the flags throws, only app ids 531 and 535 get these four items
                // collapsed. Other apps keep their current visibility, and the Downloads item is
                // not updated on that call.
                if (App.clientdetails.appid == "531" || App.clientdetails.appid == "535")
                {
                    Side_Menu_Control.Grid_Course_Transfer_Selected.Visibility = Visibility.Collapsed;
                    Side_Menu_Control.Grid_bookstore.Visibility = Visibility.Collapsed;
                    Side_Menu_Control.Grid_Coupon.Visibility = Visibility.Collapsed;
                    Side_Menu_Control.Grid_Purchase_History_Selected.Visibility = Visibility.Collapsed;
                }
            }

            // Coupon option visibility and every handler are applied only while Is_Registered
            // returns false, which keeps one subscription per event.
            if (!Side_Menu_Control.Is_Registered())
            {
                Side_Menu_Control.Poupon_Option_Visibility(is_coupon_available);
                Side_Menu_Control.Sign_Out_Click += Side_Menu_Control_Sign_Out_Click;
                Side_Menu_Control.Purchase_History_Click += Side_Menu_Control_Purchase_History_Click;

                Side_Menu_Control.Privacy_Click_Click += Side_Menu_Control_Privacy_Click_Click;
                Side_Menu_Control.Terms_and_Conditions_Click += Side_Menu_Control_Terms_and_Conditions_Click;
                Side_Menu_Control.Contact_Us_Click += Side_Menu_Control_Contact_Us_Click;
                Side_Menu_Control.Offline_Batch_Click += Side_Menu_Control_Offline_Batch_Click;
                Side_Menu_Control.FAQ_Click += Side_Menu_Control_FAQ_Click;
                Side_Menu_Control.Course_Transfer_Click += Side_Menu_Control_Course_Transfer_Click;
                Side_Menu_Control.Clear_Cache_Data_Clicked += Side_Menu_Control_Clear_Cache_Data_Clicked;
                Side_Menu_Control.Coupon_Management_Clicked += Side_Menu_Control_Coupon_Management_Clicked;
                Side_Menu_Control.Book_Store_Click += Side_Menu_Control_Book_Store_Clicked;
                Side_Menu_Control.Download_Videos += Side_Menu_Control_Download_Videos;

            }
        }

        /// <summary>
        /// Opens the downloaded-videos page. When online, it reloads the library from the server
        /// into My_Library_Data and stores, for App.User_ID, each course the local database lacks,
        /// keyed by user and course id. When offline, the server step is skipped.
        /// </summary>
        private void Side_Menu_Control_Download_Videos(object sender, EventArgs e)
        {
            Reset_pdf_UI();
            if (Helper.Check_Internet_Connection())
            {
                API_Response UIupdate = API_Manager.Get_My_Library();
                My_Library_Data = UIupdate.data as List<Course_Data>;
                foreach (Course_Data Course in My_Library_Data)
                {
                    if (!App.localDatabase.IfLibraryDataExist(App.User_ID, Course.id))
                    {
                        App.localDatabase.Insert_Course_Data(
                            App.User_ID,
                            Course.id,
                            Course.expiry_date,
                            Course.purchase_date,
                            Course.validity,
                            Course.is_purchased,
                            Course.title);
                    }
                }
            }
            // With homemenu false and the stack cleared below, a Back press reaches the homemenu
            // branch of Back_Button_MouseDown and reopens My Library.
            homemenu = false;
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            // Back is shown only when the application is not the offline build.
            if (!App.Offline_Application)
            {
                Back_Button.Visibility = Visibility.Visible;
            }

            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Downloaded Videos";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;

            Display_Area.Children.Clear();
            // The shared App.Offline_File_Downloader instance is shown directly and is not pushed
            // onto the history stack.
            Display_Area.Children.Add(App.Offline_File_Downloader);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Resets the coupon tab underlines to 4 so the handler that calls it can thicken the
        /// selected tab to 5.
        /// </summary>
        private void Reset_Available_Redeemed_Expired_Coupons()
        {
            Coupon_Available.BorderThickness = new Thickness(0, 0, 0, 4);
            Coupon_Expired.BorderThickness = new Thickness(0, 0, 0, 4);
            Coupon_Reedimed.BorderThickness = new Thickness(0, 0, 0, 4);
        }
        /// <summary>
        /// The coupon tabs map to types as follows: Redeemed 1, Expired 2, Available 0. The type
        /// selects both the heading and the list loaded.
        /// </summary>
        private void Coupon_Reedimed_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Available_Redeemed_Expired_Coupons();
            Coupon_Reedimed.BorderThickness = new Thickness(0, 0, 0, 5);
            Coupon_Type_Opening = 1;
            Get_Coupon_List_from_Server_According_To_Type();
        }

        private void Coupon_Expired_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Available_Redeemed_Expired_Coupons();
            Coupon_Expired.BorderThickness = new Thickness(0, 0, 0, 5);
            Coupon_Type_Opening = 2;
            Get_Coupon_List_from_Server_According_To_Type();
        }

        private void Coupon_Available_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reset_Available_Redeemed_Expired_Coupons();
            Coupon_Available.BorderThickness = new Thickness(0, 0, 0, 5);
            Coupon_Type_Opening = 0;
            Get_Coupon_List_from_Server_According_To_Type();
        }

        /// <summary>
        /// Maps type 0 to "Available Coupons" and 1 to "Redeemed Coupons"; any other value gives
        /// "Expired Coupons". The worker is opened with Show, not ShowDialog, so the stack and tile
        /// clearing below run while the list loads.
        /// </summary>
        public void Get_Coupon_List_from_Server_According_To_Type()
        {
            Page_Heading.Text = Coupon_Type_Opening == 0 ? "Available Coupons" : Coupon_Type_Opening == 1 ? "Redeemed Coupons" : "Expired Coupons";
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null);
            loadingBackgroundWorker.Owner = this;
            loadingBackgroundWorker.DoWork += Get_Coupon_List_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Get_Coupon_List_RunWorkerComplete;
            loadingBackgroundWorker.Show();
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Security_Message_Area.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens Left_menu.book_store_link in a web viewer as a new root. The stack and tiles are
        /// cleared, and the viewer is not pushed onto the history.
        /// </summary>
        private void Side_Menu_Control_Book_Store_Clicked(object sender, EventArgs e)
        {
            homemenu = false;
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Book Store";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Web_Link_Viewer_Control web_Link_Viewer_Control = new Web_Link_Viewer_Control("Book Store", Left_menu.book_store_link);
            Display_Area.Children.Clear();
            Display_Area.Children.Add(web_Link_Viewer_Control);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
    }
}
