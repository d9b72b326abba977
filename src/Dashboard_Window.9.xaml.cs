/*
 * Side-menu, coupon, search, chat and PDF handlers for the dashboard window. Most navigation
 * handlers repeat one reset sequence: clear the menu highlight and the PDF view, empty the
 * Display_Windows stack and the tiles, and zero Current_Layer. They then either place a control in
 * Display_Area directly or start a LoadingBackgroundWorker whose DoWork calls the API and reaches
 * the UI through Dispatcher.Invoke. The coupon path chains dialogs: coupon list, eligible courses
 * for an available coupon, a payment window opened on an encrypted JSON payload, then a success
 * dialog that picks My Library or the shop. Each modal dialog is shown by moving Topmost from this
 * window to the dialog while ShowDialog runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Dashboard_Window.xaml
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Opens the coupon list for the tab chosen in Coupon_Type_Opening. The list is built in
        /// Get_Coupon_List_DoWork rather than here, so this method only resets the screen and
        /// starts the loader.
        /// </summary>
        private void Side_Menu_Control_Coupon_Management_Clicked(object sender, EventArgs e)
        {
            Reset_Menu_Color();
            Reset_pdf_UI();

            Display_Windows.Clear();
            // When course_purchasing_redirection is set, the existing tiles are kept; every other
            // path clears them before the coupon list is added.
            if (!course_purchasing_redirection)
                Tiles_Area.Children.Clear();
            GC.Collect();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Current_Layer = 0;
            // The loader is shown modeless with Show, so the two lines after it run straight away,
            // before the coupon data arrives.
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null) { Owner = this };
            loadingBackgroundWorker.DoWork += Get_Coupon_List_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Get_Coupon_List_RunWorkerComplete;
            loadingBackgroundWorker.Show();
            Security_Message_Area.Visibility = Visibility.Hidden;
            // A zero row height collapses the tile strip. The coupon viewer is placed through
            // Add_And_Manage_Window_and_Tile instead.
            Grid_Row_Tiles_Area.Height = new GridLength(0);

        }

        /// <summary>
        /// Fetches the coupon list on the worker, then does all UI work inside one
        /// Dispatcher.Invoke. Any exception inside that block is swallowed, so a failure leaves the
        /// screen as the click handler left it.
        /// </summary>
        private void Get_Coupon_List_DoWork(object sender, DoWorkEventArgs e)
        {
            API_Response response = API_Manager.Get_Coupon_List();
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // On a failed response with a live connection, a message containing "logged"
                    // (any case) ends the session. Any other failure swaps in an empty data
                    // object, so the viewer still opens. With no connection the method only warns
                    // and returns.
                    if (!response.status)
                    {
                        if (Helper.Check_Internet_Connection())
                        {
                            if (response.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(response.message, "", MessageBoxButton.OK);
                                Forced_Log_Out();
                                return;
                            }
                            response.data = new Coupon_List_Data_Responce_Params();

                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                            return;
                        }

                    }

                    Coupon_List_Data_Responce_Params c_l = response.data as Coupon_List_Data_Responce_Params;


                    // The tab index picks the list: 0 gives available, 1 gives redeemed, and any
                    // other value, such as 2, gives expired.
                    List<Coupon_Data> available_coupon = Coupon_Type_Opening == 0 ? c_l.available : Coupon_Type_Opening == 1 ? c_l.redeemed : c_l.expired;
                    // These nested Dispatcher.Invoke calls already run on the UI thread, so they
                    // execute inline and in order before Hide_Top_Filters.
                    Dispatcher.Invoke(() =>
                    {
                        Resource_List_Viewer Coupon_List_Viewer = new Resource_List_Viewer(available_coupon, Coupon_Type_Opening);
                        Coupon_List_Viewer.Resource_Click += Coupon_List_Viewer_Resource_Click;
                        Coupon_List_Viewer.Load_More_Data += Coupon_List_Viewer_Load_More_Data;
                        Dispatcher.Invoke(() =>
                        {
                            // The current page heading is stored in the viewer's Tag, presumably
                            // so it can be restored when this viewer is shown again from the
                            // tiles.
                            Coupon_List_Viewer.Tag = Page_Heading.Text;
                        });
                        Add_And_Manage_Window_and_Tile(Coupon_List_Viewer);
                    });
                    // The general filters are hidden first, and then only the three coupon tab
                    // controls are made visible.
                    Hide_Top_Filters();
                    Coupon_Available.Visibility = Visibility.Visible;
                    Coupon_Reedimed.Visibility = Visibility.Visible;
                    Coupon_Expired.Visibility = Visibility.Visible;

                }
                catch { }
            });
        }

        private void Coupon_List_Viewer_Load_More_Data(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only the available tab (index 0) reacts to a click. Clicks on redeemed or expired
        /// coupons do nothing.
        /// </summary>
        private void Coupon_List_Viewer_Resource_Click(object sender, EventArgs e)
        {
            if (Coupon_Type_Opening == 0)
            {
                // The clicked coupon is read from the viewer's Resource_Data, and its courses list
                // feeds the eligible-courses dialog.
                Coupon_Eligible_Courses eligible_courses_window = new Coupon_Eligible_Courses(((sender as Resource_List_Viewer).Resource_Data as Coupon_Data).courses);
                eligible_courses_window.Resource_Click += Eligible_course_list_Resource_Click;
                eligible_courses_window.Load_More_Data += Eligible_course_list_Load_More_Data;
                eligible_courses_window.Topmost = true;
                // The dashboard gives up Topmost while the owned dialog is modal, so the dialog
                // stays in front. It takes Topmost back once ShowDialog returns.
                Topmost = false;
                eligible_courses_window.Owner = this;
                eligible_courses_window.ShowDialog();
                Topmost = true;


            }
        }
        private void Eligible_course_list_Load_More_Data(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Starts a purchase for the course picked in the eligible-courses dialog. It builds the
        /// user and course fields into a Hashtable, serialises them to JSON, encrypts them with
        /// Crypto.AES_ENCRYPT_FOR_PAYMENT, and passes the result as the data query value of the
        /// payment URL.
        /// </summary>
        private void Eligible_course_list_Resource_Click(object sender, EventArgs e)
        {

            Available_Courses course_data = (sender as Coupon_Eligible_Courses).Resource_Data as Available_Courses;
            Hashtable payload = new Hashtable();
            payload.Add("jwt", Properties.Settings.Default.CST_ID);
            payload.Add("user_id", User_Profile_Details.id);
            payload.Add("course_id", course_data.id);
            payload.Add("name", User_Profile_Details.name);
            payload.Add("email", User_Profile_Details.email);
            payload.Add("mobile", User_Profile_Details.mobile);
            payload.Add("version", App.Version);
            // App ids "38" and "74" add device_type "2" here. They also take a different URL form
            // below, so these two checks must stay in step.
            if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
            {
                payload.Add("device_type", "2");
            }
            string data_json = JsonConvert.SerializeObject(payload);

            String url = "";
            string encrypted_data = Crypto.AES_ENCRYPT_FOR_PAYMENT(data_json);

            if (App.clientdetails.appid == "38" || App.clientdetails.appid == "74")
            {
                // The "data_model/" segment is stripped from BASE_WEB_URL to reach the site root.
                // For these two apps the course id sits in the path and the encrypted payload in
                // the query.
                url = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "website/buy_now/window_buy_course/" + course_data.id + "/?data=" + encrypted_data;
            }
            else
            {
                // Every other app id uses a single payment endpoint, and the course id travels
                // only inside the encrypted payload.
                url = API_Manager.BASE_WEB_URL.Replace("data_model/", "") + "web/Payment/paymentwindow?data=" + encrypted_data;
            }

            Payment_Window payment_Windo = new Payment_Window(url) { Topmost = true };
            Topmost = false;
            payment_Windo.Owner = this;
            payment_Windo.ShowDialog();
            Topmost = true;
            // Need_Reset_Data is what the payment window sets to signal that a follow-up is
            // needed. When it is false, the purchase flow ends here with no further UI change.
            if (payment_Windo.Need_Reset_Data)
            {
                Payment_Success payment_Window = new Payment_Success(course_data.title);
                payment_Window.Go_To_My_Library += Payment_Success_Go_To_My_Library;
                payment_Window.Topmost = true;
                Topmost = false;
                payment_Window.Owner = this;
                payment_Window.ShowDialog();
                Topmost = true;
                // Only an explicit false pops the current display window and reapplies the shop
                // filters. True or null marks the course purchased and reloads My Library.
                if (payment_Window.DialogResult == false)
                {
                    Display_Windows.Pop();
                    Shop_Filters_Apply_Filter_Clicked(null, null);
                }
                else
                {
                    // Marking the course purchased in the cache comes before the My Library load,
                    // so the reload can see the new course.
                    App.Cache_Management.Course_Purchased(course_data.id);
                    Grid_My_Library_MouseDown(My_Library, null);
                }

            }

        }
        private void Get_Coupon_List_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        /// <summary>
        /// Clears the local cache and saves the emptied state. It then sends the user to a start
        /// page chosen by app id: "531" goes to My Library, "535" goes to Live Classes plus a
        /// reload of the dashboard home, and every other id goes to the shop.
        /// </summary>
        private void Side_Menu_Control_Clear_Cache_Data_Clicked(object sender, EventArgs e)
        {
            App.Cache_Management.Clear_Cache();
            Reset_pdf_UI();

            App.Cache_Management.Save_Data_To_Local();

            Side_Menu_Control.Visibility = Visibility.Collapsed;
            Shop_Course_Search.Visibility = Visibility.Hidden;
            if (App.clientdetails.appid == "531")
                Grid_My_Library_MouseDown(null, null);
            else if (App.clientdetails.appid == "535")
            {
                Grid_Live_Classes_MouseDown(null, null);
                // Failures while starting the home loader are ignored, so the live-classes page
                // still stays and the confirmation message is still shown.
                try
                {
                    LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null) { Owner = this };
                    loadingBackgroundWorker.DoWork += Load_Dashboards_Home_DoWork;
                    loadingBackgroundWorker.RunWorkerComplete += Load_Dashboards_Home_RunWorkerComplete;
                    loadingBackgroundWorker.Show();
                    Security_Message_Area.Visibility = Visibility.Hidden;
                    Grid_Row_Tiles_Area.Height = new GridLength(0);
                }
                catch (Exception) { }

            }
            else
                Grid_Shop_MouseDown(Shop, null);

            // A second cache-clearing call runs after the navigation, so whatever the navigation
            // step cached is also cleared before the user is told.
            App.Cache_Management.ClearCacheData();
            MessageBox.Show("Cache Data Cleared.", "Information", MessageBoxButton.OK);
        }

        /// <summary>
        /// Opens the course-transfer web page in a modal window. It sends jwt, user_id and appid as
        /// encrypted JSON, the same way the payment flow does.
        /// </summary>
        private void Side_Menu_Control_Course_Transfer_Click(object sender, EventArgs e)
        {
            Reset_pdf_UI();
            Hashtable hashtable = new Hashtable();
            hashtable.Add("jwt", Properties.Settings.Default.CST_ID);
            hashtable.Add("user_id", User_Profile_Details.id);
            hashtable.Add("appid", App.clientdetails.appid);
            Shop_Course_Search.Visibility = Visibility.Hidden;
            string data = Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(hashtable));
            
            // Unlike the payment URLs, this one keeps BASE_WEB_URL as it stands, without removing
            // "data_model/".
            Create_Test_Window create_Test_Window = new Create_Test_Window(API_Manager.BASE_WEB_URL + "web/Course/course_transfer_windows?data=" + data) { Topmost = true };
            Topmost = false;
            create_Test_Window.Owner = this;
            create_Test_Window.ShowDialog();
            Topmost = true;
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The FAQ, Offline Batch, Terms and Privacy handlers share one shape. Each resets the
        /// screen, then puts a Web_Link_Viewer_Control into Display_Area for a URL taken from
        /// App.clientdetails.
        /// </summary>
        private void Side_Menu_Control_FAQ_Click(object sender, EventArgs e)
        {
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "F.A.Q";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            // GC.Collect runs right after the display stack and tiles are cleared, so the controls
            // just dropped are collected at once.
            GC.Collect();
            Current_Layer = 0;
            Web_Link_Viewer_Control control = new Web_Link_Viewer_Control("F.A.Q.", App.clientdetails.faqs);
            Display_Area.Children.Clear();
            Display_Area.Children.Add(control);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
        private void Side_Menu_Control_Offline_Batch_Click(object sender, EventArgs e)
        {
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Offline Batch";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Web_Link_Viewer_Control control = new Web_Link_Viewer_Control("Offline Batch", App.clientdetails.offlinebatch);
            Display_Area.Children.Clear();
            Display_Area.Children.Add(control);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Contact Us is the one page here that shows a native Contact_Us control instead of a web
        /// link. Like Terms and Purchase History, it also clears homemenu.
        /// </summary>
        private void Side_Menu_Control_Contact_Us_Click(object sender, EventArgs e)
        {
            homemenu = false;
            Hide_Top_Filters();
            Reset_Menu_Color();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Contact US";
            Reset_pdf_UI();
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Contact_Us contact_Us = new Contact_Us();
            Display_Area.Children.Clear();
            Display_Area.Children.Add(contact_Us);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
        private void Side_Menu_Control_Terms_and_Conditions_Click(object sender, EventArgs e)
        {
            homemenu = false;
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Terms And Conditions";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Web_Link_Viewer_Control control = new Web_Link_Viewer_Control("Terms and conditions", App.clientdetails.termsandservice);
            Display_Area.Children.Clear();
            Display_Area.Children.Add(control);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
        private void Side_Menu_Control_Privacy_Click_Click(object sender, EventArgs e)
        {
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Page_Heading.Text = "Privacy Policy";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Web_Link_Viewer_Control control = new Web_Link_Viewer_Control("Privacy policy", App.clientdetails.privacypolicy);
            Display_Area.Children.Clear();
            Display_Area.Children.Add(control);
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Purchase History loads through a background worker. Its DoWork and completion handlers
        /// fill Display_Area.
        /// </summary>
        private void Side_Menu_Control_Purchase_History_Click(object sender, EventArgs e)
        {
            homemenu = false;
            Hide_Top_Filters();
            Reset_Menu_Color();
            Reset_pdf_UI();
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Current_Layer = 0;
            Page_Heading.Text = "Purchase History";
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null) { Owner = this };
            loadingBackgroundWorker.DoWork += Get_Purchase_History_From_API_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Get_Purchase_History_From_API_RunWorkerComplete;
            loadingBackgroundWorker.Show();
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            Side_Menu_Control.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Logging out asks for confirmation first. If any offline video for this user is still
        /// marked "Processing", a stronger warning is shown, and on Yes those unfinished records
        /// are deleted before the logout API call and the forced log-out.
        /// </summary>
        private void Side_Menu_Control_Sign_Out_Click(object sender, EventArgs e)
        {
            Reset_pdf_UI();
            if (App.localDatabase.Get_Offline_Video_Count_By_Underprocessing_User_ID(App.User_ID, "Processing") != 0)
            {
                // This compares against WelneNia.DialogResult, the result type of the MessageBox
                // used in this project.
                if (MessageBox.Show("Video Download is still in Process,Do you want to exit?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
                {
                    App.localDatabase.Delete_OfflineIncomlete_Video_File(App.User_ID, "Processing");
                    API_Manager.Logout_Api();
                    Forced_Log_Out();

                }
            }
            else if (MessageBox.Show("Do you really want to Logout?", "Confirmation", MessageBoxButton.YesNo) == WelneNia.DialogResult.Yes)
            {
                API_Manager.Logout_Api();
                Forced_Log_Out();

            }
        }
        //Search For Course By Name From API Fn Called
        private void Course_Search_Composer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Search_Shop_Course();
        }
        /// <summary>
        /// The hover colour "#EEE" is the short hex form of a light grey, and leaving the button
        /// restores plain white.
        /// </summary>
        private void Send_Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            Shop_Search_Btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EEE"));
        }

        private void Send_Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            Shop_Search_Btn.Background = new SolidColorBrush(Colors.White);
        }

        private void Send_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Search_Shop_Course();
        }
        /// <summary>
        /// Runs a shop search for the composer text. Empty or whitespace-only text does nothing.
        /// The text is copied into Shop_Course_Search_String because the worker reads that field,
        /// not the text box.
        /// </summary>
        private void Search_Shop_Course()
        {
            if (String.IsNullOrWhiteSpace(Course_Search_Composer.Text))
                return;
            Tiles_Area.Children.Clear();
            Grid_Row_Tiles_Area.Height = new GridLength(0);
            this.Shop_Course_Search_String = Course_Search_Composer.Text;
            Page_Heading.Text = "Search Result - \"" + Course_Search_Composer.Text + "\"";
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null) { Owner = this };
            loadingBackgroundWorker.DoWork += Shop_Course_Sercher_BG_Worker_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Shop_Course_Sercher_BG_Worker_RunWorkerComplete;
            // The loader is shown with ShowDialog here, unlike the other loaders, so this method
            // returns only after the search worker's UI finishes.
            loadingBackgroundWorker.ShowDialog();
        }

        private void Shop_Course_Sercher_BG_Worker_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Each arrow click moves the tile strip 50 device-independent units: from an offset of
        /// 120, left gives 70 and right gives 170.
        /// </summary>
        private void previous_tile(object sender, RoutedEventArgs e)
        {
            Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset - 50);

        }

        private void next_tile(object sender, RoutedEventArgs e)
        {
            Scroller.ScrollToHorizontalOffset(Scroller.HorizontalOffset + 50);
        }
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void Grid_Chat_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shop_Course_Search.Visibility = Visibility.Hidden;
            Reset_Menu_Color();
            Grid_Chat.Is_Selected = true;
            Reset_pdf_UI();
            Page_Heading.Text = "Chats";
            Display_Windows.Clear();
            Tiles_Area.Children.Clear();
            GC.Collect();
            Hide_Top_Filters();
            LoadingBackgroundWorker loadingBackgroundWorker = new LoadingBackgroundWorker(null) { Owner = this };
            loadingBackgroundWorker.DoWork += Get_Chat_DoWork;
            loadingBackgroundWorker.RunWorkerComplete += Get_Chat_RunWorkerComplete;
            loadingBackgroundWorker.Show();
            Security_Message_Area.Visibility = Visibility.Hidden;
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        /// <summary>
        /// Builds the chat view from the response that Get_Chat_DoWork stored in e.Result. A null
        /// or non-API_Response result leaves Display_Area untouched.
        /// </summary>
        private void Get_Chat_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            API_Response response = e.Result as API_Response;
            if (response != null)
            {
                Chat_section chat_Section = new Chat_section("hello alex", User_Profile_Details.name, User_Profile_Details.mobile, "123", User_Profile_Details.id, response);
                // The chat's PDF and link events are sent to the dashboard's own viewers, so files
                // opened from chat appear in the dashboard PDF area.
                chat_Section.On_savepdf_toDashBoard += openPDF_File;
                chat_Section.On_saveLink_toDashBoard += openWebLink_File;
                Display_Area.Children.Clear();
                Display_Area.Children.Add(chat_Section);
            }
        }

        private void Get_Chat_DoWork(object sender, DoWorkEventArgs e)
        {
            API_Response response = API_Manager.Get_My_Library();
            e.Result = response;
        }

        /// <summary>
        /// Leaves the PDF overlay. It empties the PDF host, swaps visibility back to the normal
        /// grid, and clears the global pdf_click flag so other code sees no PDF open.
        /// </summary>
        private void Back_Button_pdf_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Display_Area_pdf_border.Children.Clear();
            Display_Area_pdf.Visibility = Visibility.Collapsed;
            Normal_grid.Visibility = Visibility.Visible;


            App.pdf_click = false;
        }

        /// <summary>
        /// Searches the shop once per course type in All_Course_Types. A response is passed to
        /// Create_Course_Panel when it succeeded, or when it belongs to the last type even if it
        /// failed. If the type list is empty, no call is made at all.
        /// </summary>
        private void Shop_Course_Sercher_BG_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            int course_type = 0;
            int count = 0;
            int c = 0;
            List<Course_Data> Searched_Course = new List<Course_Data>();

            if (All_Course_Types.Count != 0)
            {
                int ct = All_Course_Types.Count;
                foreach (CourseTypeMaster obj in All_Course_Types)
                {
                    // Course type ids are stored as strings and parsed here. A non-numeric id
                    // would throw inside the worker.
                    course_type = int.Parse(obj.id);
                    count++;

                    API_Response My_Library_Response = API_Manager.Search_Shop_Cources(course_type, Shop_Course_Search_String, Sub_Cat_ID, Shop_Course_Searching_Page);

                    // count tracks the position in the loop, and c counts only the responses
                    // handed on. With 3 types where the second fails, c goes 1, then 2 at the last
                    // type, so c == ct is false and the panel never gets its "all done" flag.
                    if (My_Library_Response.status || count == ct)
                    {
                        c++;
                        // Dispatcher.Invoke blocks the worker until the UI runs the lambda, so the
                        // captured c, count and Searched_Course still hold this iteration's
                        // values.
                        Dispatcher.Invoke(() =>
                        {
                            Create_Course_Panel(My_Library_Response, c == ct, count, ref Searched_Course);
                        }
                        );
                    }
                }
            }
        }
    }
}
