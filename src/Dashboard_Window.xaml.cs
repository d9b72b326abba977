/*
 * Drives the dashboard window's start-up, category selection and course listing. A background
 * worker loads the signed-in user's profile, the coupon flag and the server's change data, then
 * opens a start view. Three cascading combo boxes (preference, exam type, exam) narrow the
 * categories down to one sub category. A second worker then loads that sub category's course
 * filters and a paged course list, caching both in App.Cache_Management. The list is shown through
 * a Book_Package_List_Viewer, whose click, load-more and remove events are handled here. Several
 * fields are shared between these steps, so Sub_Cat_ID, Selected_Course_Type, Shop_Filters,
 * book_List_Viewer and Is_Shop_Book_Refreshing_Needed must be set before the course loading code
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;
using O = WelneNia;
using T = System.Windows.Controls.TextBlock;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Dashboard_Window.xaml
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        #region Title Bar Related Commands
        /// <summary>
        /// Before asking to exit, the handler checks the local database for this user's offline
        /// videos still in "Processing" status. If any exist, the user gets a download-specific
        /// question; otherwise a plain confirmation. Answering anything but Yes leaves the window
        /// open.
        /// </summary>
        private void Close_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (App.localDatabase.Get_Offline_Video_Count_By_Underprocessing_User_ID(App.User_ID, "Processing") != 0)
            {
                if (MessageBox.Show("Video Download is still in Process,Do you want to exit?", "Confirmation", MessageBoxButton.YesNo) == O.DialogResult.Yes)
                {
                    // Removes this user's entries still marked "Processing" before the application
                    // ends, because shutting down stops those downloads part-way.
                    App.localDatabase.Delete_OfflineIncomlete_Video_File(App.User_ID, "Processing");
                    Application.Current.Shutdown();
                }
            }
            else if (MessageBox.Show("Do you really want to exit?", "Confirmation", MessageBoxButton.YesNo) == O.DialogResult.Yes)
            {
                Application.Current.Shutdown();
            }
        }

        #endregion

        #region User And My Library Data loading

        /// <summary>
        /// Left empty: every UI update for this load is made inside DoWork through
        /// Dispatcher.Invoke.
        /// </summary>
        private void User_And_My_Library_Data_Loading_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }


        /// <summary>
        /// Runs on the worker thread in four stages, in this order: profile, coupon flag, API
        /// version data, start view. If the coupon or version call fails while the internet is
        /// reachable, the method returns early. The later stages are then skipped and no start view
        /// is opened.
        /// </summary>
        private void User_And_My_Library_Data_Loading_DoWork(object sender, DoWorkEventArgs e)
        {

            // The profile is fetched from the API only while none is held. Once one is stored,
            // later runs just copy it back into the labels and settings.
            if (User_Profile_Details == null)
            {
                API_Response User_Details = API_Manager.Get_User_Profile();

                // The API call stays on the worker thread. The labels, App fields and settings are
                // changed inside Dispatcher.Invoke, because WPF controls may only be touched on
                // their own thread.
                this.Dispatcher.Invoke(() =>
                {

                    if (User_Details.status)
                    {
                        User_Profile_Details = User_Details.data as User_Data;

                        // If the cached profile belongs to a different user id, the whole cache is
                        // cleared before the new profile is stored. Data cached for one user is
                        // then never reused for another.
                        if (App.Cache_Management.User_Profile != null && App.Cache_Management.User_Profile.id != User_Profile_Details.id)
                        {
                            App.Cache_Management.Clear_Cache();
                        }


                        App.Cache_Management.User_Profile = User_Profile_Details;

                        user_name.Text = User_Profile_Details.name;
                        App.User_ID = User_Profile_Details.id;
                        mobile.Text = User_Profile_Details.mobile;
                        email.Text = User_Profile_Details.email;
                        App.mobile_number = User_Profile_Details.mobile;
                        // The user id and picture are written to application settings and saved at
                        // once, so they persist past this run.
                        Properties.Settings.Default.USER_ID = User_Profile_Details.id;
                        Properties.Settings.Default.User_Profile = User_Profile_Details.profile_picture;
                        Properties.Settings.Default.Save();
                    }
                    else if (Helper.Check_Internet_Connection())
                    {
                        // An online failure whose message contains "logged" (any letter case) is
                        // treated as an ended session: the message is shown and the user is logged
                        // out. Other online failures are ignored.
                        if (User_Details.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(User_Details.message);
                            Forced_Log_Out();
                        }
                    }
                    else
                    {
                        // In offline mode a failed profile call shows nothing.
                        if (App.Offline_Application)
                        {
                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                        }

                    }
                });
            }
            else
            {
                // The stored-profile path refreshes the labels, the mobile number and the saved
                // user id. It does not rewrite App.User_ID or the saved profile picture.
                this.Dispatcher.Invoke(() =>
                {
                    user_name.Text = User_Profile_Details.name;
                    mobile.Text = User_Profile_Details.mobile;
                    email.Text = User_Profile_Details.email;
                    App.mobile_number = User_Profile_Details.mobile;
                    Properties.Settings.Default.USER_ID = User_Profile_Details.id;
                    Properties.Settings.Default.Save();
                });

            }

            #region Is Coupon Available

            try
            {
                var res = API_Manager.Is_Coupon_Available();

                if (res.status)
                {
                    var p = res.data as Is_Coupon_Available_Responce_Params;
                    // The flag is true only when total_assigned_coupon parses to a positive
                    // number: "3" gives true, "0" gives false. A value that is not a number
                    // throws; the empty catch below swallows it and loading moves on to the
                    // version stage.
                    is_coupon_available = int.Parse(p.total_assigned_coupon) > 0;
                }
                else if (Helper.Check_Internet_Connection())
                {
                    // The "logged" check and forced log-out run on the UI thread. The return after
                    // it still skips the version and start-view stages, whatever the message was.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(res.message);
                            Forced_Log_Out();
                        }
                    });
                    return;
                }
                else
                {
                    MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                    return;
                }
            }
            catch { }

            #endregion

            #region Server Data UpDate Data

            try
            {
                var s = API_Manager.Get_API_Version();

                if (s.status)
                {
                    // Replaces the cached change-detection record with the server's cd_time and
                    // version data.
                    App.Cache_Management.Change_Decting_Data = new Change_Decting_Data()
                    {
                        Last_Change_Time = s.cd_time,
                        API_Version_Data = s.data as API_Version_Data
                    };
                }
                else if (Helper.Check_Internet_Connection())
                {

                    if (s.message.ToLower().Contains("logged"))
                    {
                        MessageBox.Show(s.message);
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
            catch { }

            #endregion

            #region Display Window
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // The start view depends on App.clientdetails.appid. "531" opens My Library.
                    // "535" opens Live Classes and also starts a worker that loads the dashboard
                    // home. Any other value opens the shop. Each handler is called with null
                    // sender and args, as if it had been clicked.
                    if (App.clientdetails.appid == "531")
                    {
                        Grid_My_Library_MouseDown(null, null);
                    }
                    else if (App.clientdetails.appid == "535")
                    {
                        Grid_Live_Classes_MouseDown(null, null);
                        try
                        {

                            LoadingBackgroundWorker powerPointLoadingBackgroundWorker = new LoadingBackgroundWorker()
                            {
                                Owner = this
                            };
                            powerPointLoadingBackgroundWorker.DoWork +=
                                new DoWorkEventHandler(Load_Dashboards_Home_DoWork);
                            powerPointLoadingBackgroundWorker.RunWorkerComplete +=
                                new RunWorkerCompletedEventHandler(Load_Dashboards_Home_RunWorkerComplete);
                            powerPointLoadingBackgroundWorker.Show();
                            // For this app id the security message is hidden and the tile row is
                            // collapsed to zero height.
                            Security_Message_Area.Visibility = Visibility.Hidden;
                            Grid_Row_Tiles_Area.Height = new GridLength(0);
                        }
                        catch (Exception)
                        {
                        }
                        
                    }
                    else
                    {
                        Grid_Shop_MouseDown(null, null);
                    }
                });
            }
            catch
            {

            }

            #endregion

        }
        /// <summary>
        /// Replaces the preference items with the given list. Setting SelectedIndex to 0 raises
        /// SelectionChanged, which starts the exam-type and exam cascade below.
        /// </summary>
        private void Load_Prefrence_Combo_Box(List<MasterCat> prefrence_List)
        {
            Prefrences_combo_box.Items.Clear();

            foreach (var item in prefrence_List)
            {
                Prefrences_combo_box.Items.Add(item);
            }

            Prefrences_combo_box.SelectedIndex = 0;
        }
        #endregion

        #region Combo Box Selection

        /// <summary>
        /// The chosen MasterCat id is matched against All_Categories whose master_type equals that
        /// id and whose parent_id is "0", i.e. the top-level exam types for that preference.
        /// </summary>
        private void Prefrences_combo_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (Prefrences_combo_box.SelectedItem is MasterCat)
            {
                var Search_String = (Prefrences_combo_box.SelectedItem as MasterCat).id;

                var p = All_Categories.Where(x => x.master_type == Search_String && x.parent_id == "0").ToList();

                if (p.Count != 0)
                {
                    // Only the first match's app_hide decides visibility. "1" collapses both lower
                    // boxes for the whole preference, even though they are still filled and
                    // selected.
                    if (p.FirstOrDefault().app_hide == "1")
                    {
                        Exam_Type_combo_box.Visibility = Visibility.Collapsed;
                        Exams_combo_box.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Exam_Type_combo_box.Visibility = Visibility.Visible;
                        Exams_combo_box.Visibility = Visibility.Visible;
                    }

                    Exam_Type_combo_box.Items.Clear();

                    foreach (var item in p)
                    {
                        Exam_Type_combo_box.Items.Add(item);
                    }

                    // Selecting index 0 raises Exam_Type_combo_box_SelectionChanged, and from it
                    // the exam selection, before the course type below is opened.
                    Exam_Type_combo_box.SelectedIndex = 0;

                    if (All_Course_Types.Count != 0)
                    {
                        // Opens the first course type whose master_category_id equals the chosen
                        // preference id, passing it as the sender of the tile click handler. Later
                        // matches are skipped by the break.
                        foreach (var item in All_Course_Types)
                        {
                            if ((Prefrences_combo_box.SelectedItem as MasterCat).id == item.master_category_id)
                            {
                                Shop_Tile_Button_Click(item, null);

                                break;
                            }

                        }
                    }
                }
                else
                {
                    // With no top-level categories, both lower boxes are emptied and the no-data
                    // view is shown.
                    Exam_Type_combo_box.Items.Clear();
                    Exams_combo_box.Items.Clear();

                    No_Data_Found_diplayarea();
                }
            }

        }

        /// <summary>
        /// Fills the exam box with every category whose parent_id is the chosen exam type's id. A
        /// blank id leaves the exam box as it was.
        /// </summary>
        private void Exam_Type_combo_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Exam_Type_combo_box.SelectedItem is AllCat)
            {
                string Search_String = (Exam_Type_combo_box.SelectedItem as AllCat).id;

                if (!string.IsNullOrWhiteSpace(Search_String))
                {
                    var p = All_Categories.Where(x => x.parent_id == Search_String).ToList();

                    // The box is cleared before the lookup, so with no children it stays empty and
                    // the no-data view is shown instead.
                    Exams_combo_box.Items.Clear();

                    if (p.Count == 0)
                    {
                        No_Data_Found_diplayarea();

                        return;
                    }

                    foreach (var item in p)
                    {
                        Exams_combo_box.Items.Add(item);
                    }

                    Exams_combo_box.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Clearing or refilling the box also raises this event with no selection; the null check
        /// below then makes it do nothing.
        /// </summary>
        private void Exams_combo_box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Exams_combo_box.Items.Count != 0)
            {
                Exams_combo_box.IsEnabled = true;
            }

            var p = Exams_combo_box.SelectedItem as AllCat;

            if (p != null)
            {

                // Sub_Cat_ID is set before the worker starts, because the filter and course
                // loading code reads this field rather than taking a parameter. An id that is not
                // a number throws here.
                Sub_Cat_ID = int.Parse(p.id);

                var powerPointLoadingBackgroundWorker = new LoadingBackgroundWorker()
                {
                    Owner = this
                };
                powerPointLoadingBackgroundWorker.DoWork += new DoWorkEventHandler(Getting_New_Book_List_By_API_DoWork);
                powerPointLoadingBackgroundWorker.RunWorkerComplete += new RunWorkerCompletedEventHandler(Getting_New_Book_List_By_API_RunWorkerComplete);
                powerPointLoadingBackgroundWorker.Show();
            }
        }

        private void Getting_New_Book_List_By_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Course filters for the current Sub_Cat_ID come from the cache when an entry exists, and
        /// from the API otherwise. Cached data is wrapped in a successful API_Response so both
        /// sources follow one path. On success the UI-thread block caches fresh data, resets the
        /// filter control and the viewer, and loads the first course page.
        /// </summary>
        private void Getting_New_Book_List_By_API_DoWork(object sender, DoWorkEventArgs e)
        {
            var filter_res = new API_Response() { status = false };

            var pre_data = App.Cache_Management.Course_Language_Subject_Type_Filters_List.Where(x => x.Sub_Cat_ID == Sub_Cat_ID).FirstOrDefault();

            if (pre_data == null)
            {
                filter_res = API_Manager.Get_Cources_Filters(Sub_Cat_ID);
            }
            else
            {
                filter_res.status = true;
                filter_res.data = pre_data.Course_Filter_Data;
            }


            this.Dispatcher.Invoke(() =>
            {
                if (filter_res.status)
                {
                    var lang_data = filter_res.data as Course_Filter_Data;

                    // Only freshly fetched filters are added, so this path keeps at most one cache
                    // entry per Sub_Cat_ID.
                    if (pre_data == null)
                    {
                        App.Cache_Management.Course_Language_Subject_Type_Filters_List.Add(new Course_Language_Subject_Type_Filters() { 
                        
                             Sub_Cat_ID = Sub_Cat_ID, Course_Filter_Data = lang_data
                        });
                    }

                    shop_Filter_Languages = lang_data.languages;

                    // The previous filter control is unregistered before Show_Shop_Filter runs for
                    // the new languages.
                    Shop_Filters?.Unregister();

                    Show_Shop_Filter();

                    // With the viewer set to null, the next display builds a new one. The refresh
                    // flag is not consumed on that path. It stays true until a later display with
                    // an existing viewer, which then calls Refresh_Books instead of Add_Books.
                    book_List_Viewer = null;

                    Is_Shop_Book_Refreshing_Needed = true;

                    Get_Course_List_With_Filters();

                    // Shop tiles are shown only in online mode.
                    if (!App.Offline_Application)
                    {
                        Display_Shop_Tiles();
                    }

                }
                else
                {


                    #region Internate Connection Check

                    if (Helper.Check_Internet_Connection())
                    {

                        if (filter_res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(filter_res.message);
                            Forced_Log_Out();
                        }
                    }
                    else
                    {

                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");

                    }
                    #endregion
                }
            });

        }



        /// <summary>
        /// Loads one page of courses for Sub_Cat_ID and the selected course type, language and
        /// payment type, then shows the matching cached courses. A course type of 0 means all
        /// types, and -1 means no language or payment filter. Paging state is kept in the cache at
        /// three levels: per sub category (Shop_Course_Data_Filter), per course type (its sub
        /// filter list) and per type/language/payment combination
        /// (Shop_Course_Language_Price_Filter). Because of this, repeated calls from load-more
        /// fetch the next page.
        /// </summary>
        private void Get_Course_List_With_Filters()
        {
            #region Page Loading

            var course_type = int.Parse(Selected_Course_Type.id);
            int language_id = -1;
            int course_payment_type = -1;

            // Without a filter control, language and payment stay -1 and only the unfiltered
            // paging state is used.
            if ((Shop_Filters) != null)
            {
                language_id = int.Parse(Shop_Filters.Selected_Language.id);
                course_payment_type = Shop_Filters.Course_Type;
            }

            int Page_Number = 1;
            var p = new API_Response() { status = false };
            // Starts at page 1. An unfiltered request on an existing cache entry resumes from its
            // stored page number; filtered requests take their page from the combination entry
            // further down.
            var course_List = App.Cache_Management.Shop_Course_Data_Filters_List.Where(x => x.Sub_Cat_Id == Sub_Cat_ID).FirstOrDefault();

            if (course_List == null)
            {
                // A new cache entry is built from the sub category id and every course type id,
                // parsed to int, and stored before any request is made.
                course_List = new Shop_Course_Data_Filter(this.Sub_Cat_ID, All_Course_Types.Select(x => int.Parse(x.id)).ToList());

                App.Cache_Management.Shop_Course_Data_Filters_List.Add(course_List);
            }
            else if (language_id == -1 && course_payment_type == -1)
            {
                Page_Number = course_List.Page_Number;
            }

            // This first request only decides whether the sub category is already finished; its
            // courses are not stored.
            p = API_Manager.Get_Cources(course_type, Sub_Cat_ID, Page_Number: Page_Number, Language_ID: language_id, Course_Payment_Type: course_payment_type);

            try
            {
                // On failure, an empty data list marks loading complete and a non-empty one marks
                // it incomplete. Success always marks it incomplete. If data is not a
                // List<Course_Data>, for example null, the cast gives null and Count throws into
                // the catch.
                if (!p.status)
                {
                    if ((p.data as List<Course_Data>).Count == 0)
                    {
                        course_List.Is_Loading_Completed = true;
                    }
                    else
                    {
                        course_List.Is_Loading_Completed = false;
                    }
                }
                else
                {
                    course_List.Is_Loading_Completed = false;
                }
            }
            catch (Exception ex)
            {
                // The catch marks loading complete, runs the session and connection checks, and
                // returns without updating the display.
                course_List.Is_Loading_Completed = true;

                #region Internate Connection Check

                if (Helper.Check_Internet_Connection())
                {
                    if (p.message.ToLower().Contains("logged"))
                    {
                        MessageBox.Show(p.message);
                        Forced_Log_Out();
                    }
                }
                else
                {

                    MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");

                }
                #endregion

                return;
            }

            if (!course_List.Is_Loading_Completed)
            {
                // Fetches only when all types are shown or the selected type is not yet complete.
                // For a non-zero course_type, course_List must hold a sub filter with that type,
                // because FirstOrDefault's result is used without a null check.
                if (course_type == 0 ||
                    !course_List.Shop_Course_Data_Sub_Filter_List.Where(x => x.Course_Type == course_type).FirstOrDefault().Is_Loading_Completed
                    )
                {
                    // Looks up paging state for the exact type/language/payment combination.
                    var sub_filter = course_List.Shop_Course_Language_Price_Filter_List.Where(x => x.Course_Type == course_type && x.Language_ID == language_id && x.Payment_Type == course_payment_type).FirstOrDefault();
                    if (sub_filter == null)
                    {
                        sub_filter = new Shop_Course_Language_Price_Filter(course_type, language_id, course_payment_type);

                        // A new entry is stored only when a language or payment filter is active.
                        // The unfiltered combination (-1, -1) never gets its own entry and pages
                        // through course_List instead.
                        if (language_id != -1 || course_payment_type != -1)
                        {
                            course_List.Shop_Course_Language_Price_Filter_List.Add(sub_filter);
                        }
                    }
                    else if (language_id != -1 || course_payment_type != -1)
                    {
                        // An existing filtered entry resumes from its own page number.
                        Page_Number = sub_filter.Page_Number;
                    }



                    // Unfiltered requests always fetch. Filtered ones fetch only while their
                    // combination is incomplete; otherwise the display is built from the courses
                    // already cached.
                    if (((language_id == -1 && course_payment_type == -1) || (!sub_filter.Is_Loading_Completed)))
                    {

                        p = API_Manager.Get_Cources(course_type, Sub_Cat_ID, Page_Number: Page_Number, Language_ID: language_id, Course_Payment_Type: course_payment_type);

                        if (p.status && p.data != null)
                        {
                            // Duplicate ids within the returned page are collapsed, keeping the
                            // first of each.
                            var k = (p.data as List<Course_Data>).GroupBy(x => x.id).Select(group => group.FirstOrDefault()).ToList();

                            if (language_id == -1 && course_payment_type == -1)
                            {
                                // A page that is empty or shorter than p.limit is taken as the
                                // last one. With limit 20, a page of 12 marks loading complete,
                                // while a page of 20 advances to the next page number.
                                if ((p.data as List<Course_Data>).Count == 0 || p.limit > (p.data as List<Course_Data>).Count)
                                {
                                    // When all types are listed, reaching the end also covers
                                    // every type and every filter combination, so all of them are
                                    // marked complete. For a single type only that type's sub
                                    // filter is marked.
                                    if (course_type == 0)
                                    {
                                        course_List.Shop_Course_Data_Sub_Filter_List.ForEach(x => { x.Is_Loading_Completed = true; });
                                        course_List.Shop_Course_Language_Price_Filter_List.ForEach(x => { x.Is_Loading_Completed = true; });
                                        course_List.Is_Loading_Completed = true;
                                    }
                                    else
                                    {
                                        course_List.Shop_Course_Data_Sub_Filter_List.Where(x => x.Course_Type == course_type).FirstOrDefault().Is_Loading_Completed = true;
                                    }
                                }
                                else
                                {
                                    course_List.Page_Number = course_List.Page_Number + 1;
                                }
                            }
                            else
                            {
                                // Filtered paging follows the same last-page rule, but on the
                                // combination's own entry.
                                if ((p.data as List<Course_Data>).Count == 0 || p.limit > (p.data as List<Course_Data>).Count)
                                {
                                    sub_filter.Is_Loading_Completed = true;
                                }
                                else
                                {
                                    sub_filter.Page_Number = sub_filter.Page_Number + 1;
                                }
                            }

                            if (k.Count != 0)
                            {
                                // A course this sub category already holds (fetched under another
                                // filter or on a repeated page) is not added again.
                                k.Where(x => !App.Cache_Management.Shop_Data.Any(y => y.id == x.id && y.sub_cat_id == Sub_Cat_ID)).ToList().ForEach(x =>
                                {
                                    // Stamping sub_cat_id lets
                                    // Add_Or_Refresh_Data_In_Book_Displayer find the course when
                                    // it filters Shop_Data by Sub_Cat_ID.
                                    x.sub_cat_id = Sub_Cat_ID;
                                    App.Cache_Management.Shop_Data.Add(x);
                                });

                            }
                        }
                        else
                        {
                            #region Internate Connection Check

                            if (Helper.Check_Internet_Connection())
                            {

                                if (p.message.ToLower().Contains("logged"))
                                {
                                    MessageBox.Show(p.message);
                                    Forced_Log_Out();
                                }
                                // While online, a failed page request clears the display area,
                                // whether or not the session ended.
                                Display_Area.Children.Clear();
                            }
                            else
                            {

                                MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");

                            }
                            #endregion

                            // Returns before display, so the viewer keeps its previous content.
                            return;
                        }
                    }
                    else
                    {
                        // Nothing was fetched because this combination is complete. Status is
                        // forced true so the cached courses are still displayed.
                        p.status = true;
                    }
                }
                else
                {
                    // The selected type is already complete, so the cached courses are shown
                    // without a request.
                    p.status = true;
                }
            }
            else
            {
                // The whole sub category is complete, so the cached courses are shown without a
                // request.
                p.status = true;
            }

            #endregion

            #region Success Data 
            if (p.status)
            {
                Add_Or_Refresh_Data_In_Book_Displayer(course_type, language_id, course_payment_type);
            }
            else
            {
                if (!Helper.Check_Internet_Connection())
                    MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
            }
            #endregion
        }

        /// <summary>
        /// Runs on the UI thread. It builds the list shown to the user from every course cached for
        /// Sub_Cat_ID, filtered locally. course_type 0 accepts any type and language -1 any
        /// language. Payment -1 accepts all, 0 keeps only courses whose course_sp is 0, and any
        /// other value keeps courses whose course_sp is above 0. For example, course_sp "0" is kept
        /// with payment 0 but dropped with payment 1. Fields that do not parse as numbers throw.
        /// </summary>
        private void Add_Or_Refresh_Data_In_Book_Displayer(int course_type, int language_id, int course_payment_type)
        {
            this.Dispatcher.Invoke(() =>
            {
                List<Course_Data> Book_List = new List<Course_Data>();

                App.Cache_Management.Shop_Data.Where(x =>
                {
                    if (x.sub_cat_id == Sub_Cat_ID)
                    {
                        if (course_type == 0 || int.Parse(x.type_id) == course_type)
                        {
                            if (language_id == -1 || int.Parse(x.lang_id) == language_id)
                            {
                                if (course_payment_type != -1)
                                {
                                    if (course_payment_type != 0)
                                    {
                                        return double.Parse(x.course_sp) > 0;
                                    }
                                    else
                                    {
                                        return double.Parse(x.course_sp) == 0;
                                    }
                                }
                                return true;
                            }
                        }
                    }
                    return false;
                }).ToList().ForEach(x =>
                {
                    Book_List.Add(x);
                });
                // The first display after a reset builds the viewer, wires its three events and
                // tags it with the current heading. It then replaces the open windows with the
                // viewer.
                if (book_List_Viewer == null)
                {
                    book_List_Viewer = new Book_Package_List_Viewer(Book_List, false, false);
                    book_List_Viewer.Book_Click += Book_List_Viewer_Book_Click;
                    book_List_Viewer.Load_More_Data += Book_List_Viewer_Load_More_Data;
                    book_List_Viewer.Remove_Course_From_Library += Book_List_Viewer_Remove_Course_From_Library;

                    Dispatcher.Invoke(() => { book_List_Viewer.Tag = Page_Heading.Text; });
                    Display_Windows.Clear();
                    Add_And_Manage_Window_and_Tile(book_List_Viewer);

                    if (Grid_Shop_Clicked)
                    {
                        Grid_Shop_Clicked = false;
                    }

                    // If the first tile's CourseTypeMaster is the selected course type, that tile
                    // is clicked in code. Any exception, such as when there are no tiles, is
                    // ignored.
                    try
                    {
                        if (((Tiles_Area.Children[0] as Button).Tag as CourseTypeMaster) == Selected_Course_Type)
                        {
                            ((Tiles_Area.Children[0] as Button) as Button).PerformClick();
                        }
                    }
                    catch
                    {

                    }

                }
                else
                {
                    // An existing viewer receives the full filtered list every time, not just the
                    // new page. It is replaced through Refresh_Books when the refresh flag is set,
                    // which is then cleared, and passed to Add_Books otherwise.
                    if (Is_Shop_Book_Refreshing_Needed)
                    {
                        book_List_Viewer.Refresh_Books(Book_List);
                        Is_Shop_Book_Refreshing_Needed = false;
                    }
                    else
                    {
                        book_List_Viewer.Add_Books(Book_List);
                    }
                }

            });
        }

        /// <summary>
        /// The sender must be a My_Course_Item_Box; any other sender makes the Tag access throw.
        /// After confirmation the course is removed through the API by its id and txn_id. On
        /// success it is also removed from the cache and My Library is reopened, with
        /// redirected_from_free_courses set.
        /// </summary>
        private void Book_List_Viewer_Remove_Course_From_Library(object sender, EventArgs e)
        {
            Course_Data data = (sender as My_Course_Item_Box).Tag as Course_Data;

            if (data != null)
            {
                if (MessageBox.Show("Do you really want to remove this course from your library?", "Confirmation", MessageBoxButton.YesNo) == O.DialogResult.Yes)
                {
                    API_Response res = API_Manager.Remove_From_Library(data.id, data.txn_id);

                    if (res.status)
                    {
                        App.Cache_Management.Delete_Course(data.id);
                        redirected_from_free_courses = true;
                        Grid_My_Library_MouseDown(null, null);
                    }
                    else
                    {


                        #region Internate Connection Check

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

                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");

                        }
                        #endregion

                    }
                }
            }
        }

        /// <summary>
        /// Repeats the paged load with the current selection. The paging state in the cache decides
        /// which page is requested next.
        /// </summary>
        private void Book_List_Viewer_Load_More_Data(object sender, EventArgs e)
        {
            Get_Course_List_With_Filters();
        }

        /// <summary>
        /// Handles both shop items (Item_Box) and library items (My_Course_Item_Box). Each path
        /// sets the selected book, clears the parent book, the combo flag and the book displayer,
        /// and starts a worker that loads the course details. is_Folder_Click is cleared for any
        /// sender.
        /// </summary>
        private void Book_List_Viewer_Book_Click(object sender, EventArgs e)
        {
            is_Folder_Click = false;
            if ((sender as Item_Box) != null && (sender as Item_Box).Tag is Course_Data)
            {

                var itemBox = sender as Item_Box;

                Recent_Book = itemBox.Tag as Course_Data;
                Parent_Book = null;
                Page_Heading.Text = Recent_Book.title;

                Combo_Course = false;
                book_Displayer = null;

                var powerPointLoadingBackgroundWorker = new LoadingBackgroundWorker()
                {
                    Owner = this
                };
                powerPointLoadingBackgroundWorker.DoWork += new DoWorkEventHandler(Get_Book_Details_From_API_DoWork);
                powerPointLoadingBackgroundWorker.RunWorkerComplete += new RunWorkerCompletedEventHandler(Get_Book_Details_From_API_RunWorkerComplete);
                powerPointLoadingBackgroundWorker.Show();
            }

            if ((sender as My_Course_Item_Box) != null && (sender as My_Course_Item_Box).Tag is Course_Data)
            {
                Recent_Book = (sender as My_Course_Item_Box).Tag as Course_Data;
                Parent_Book = null;
                Page_Heading.Text = Recent_Book.title;

                Combo_Course = false;
                book_Displayer = null;
                // Only the library path records the purchase date in App.PurchaseDate before the
                // details are loaded.
                App.PurchaseDate = Recent_Book.purchase_date;

                var powerPointLoadingBackgroundWorker = new LoadingBackgroundWorker()
                {
                    Owner = this
                };
                powerPointLoadingBackgroundWorker.DoWork += new DoWorkEventHandler(Get_Book_Details_From_API_DoWork);
                powerPointLoadingBackgroundWorker.RunWorkerComplete += new RunWorkerCompletedEventHandler(Get_Book_Details_From_API_RunWorkerComplete);
                powerPointLoadingBackgroundWorker.Show();
            }
        }

        /// <summary>
        /// Left empty: any result handling belongs to Get_Book_Details_From_API_DoWork.
        /// </summary>
        private void Get_Book_Details_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {

        }
        #endregion
    }
}
