/*
 * Drives the dashboard's My Library view and its layered course content browser. A My Library
 * click starts a LoadingBackgroundWorker whose DoWork fetches the library list, and for app id 531
 * the master category data, or takes them from App.Cache_Management. Dispatcher.Invoke then moves
 * the results to the UI thread, which opens the paid, free or shop tile view. A tile click decodes
 * the tile's revert_api into layer, subject and topic ids, pages data through a per-tile
 * Cache_Layer_Data entry, and shows it in a Book_Details_Viewer. Window fields such as
 * Selected_Tile, API_Calling_Place, Is_Loading_More_Data, is_Folder_Click and the two redirection
 * flags carry state between these steps, so callers set them before a worker runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using Newtonsoft.Json;
using WpfAnimatedGif;
using WelneNia.Models;
using Forms = System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;

namespace WelneNia
{
    /// <summary>
    /// Interaction logic for Dashboard_Window.xaml
    /// </summary>
    
    public partial class Dashboard_Window : Window
    {
        public string Current_Resource_ID
        {
            get;
            private set;
        }


        public Test_Series_Data Current_Live_Test
        {
            get;
            private set;
        }

        
        /// <summary>
        /// Read and cleared in Load_Data_To_UI_After_Getting_Shop_Courses, where a true value makes
        /// the next load record its tile, calling place and heading on the displayer; the private
        /// setter keeps changes inside this class.
        /// </summary>
        public bool Is_New_Window
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke so worker threads can call it as well as the UI thread;
        /// hides the PDF area, shows the normal grid and clears the global App.pdf_click flag.
        /// </summary>
        public void Reset_pdf_UI()
        {
            this.Dispatcher.Invoke(() => { 
                Display_Area_pdf.Visibility = Visibility.Collapsed;
                Normal_grid.Visibility = Visibility.Visible;
                App.pdf_click = false;
            });
        }

        /// <summary>
        /// Also called directly with a null or My_Library sender to reload the library after a
        /// course is added or bought, so it must not rely on its arguments.
        /// </summary>
        private void Grid_My_Library_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Shop_Course_Search.Visibility = Visibility.Hidden; // Adding Serach Option
            Reset_Menu_Color();
            My_Library.Is_Selected = true;
            Reset_pdf_UI();
            Display_Windows.Clear();
            // During a purchase redirection the tiles are kept, because the library load's
            // redirection branch rebuilds them with Display_Shop_Course_Tiles and clicks the first
            // one.
            if(!course_purchasing_redirection)
            {
                Tiles_Area.Children.Clear();
            }
            GC.Collect();
            // Resets the layer depth to the top level; Load_Data_To_UI_After_Getting_Shop_Courses
            // only rebuilds tiles when this reaches 3.
            Current_Layer = 0;
            // The fetch and all UI updates happen in the DoWork handler, which marshals back to
            // the UI thread itself.
            LoadingBackgroundWorker obj = new LoadingBackgroundWorker(null);
            obj.Owner = this;
            obj.DoWork += Get_My_Library_Data_From_API_DoWork;
            obj.RunWorkerComplete += Get_My_Library_Data_From_API_RunWorkerComplete;
            obj.Show();
            Security_Message_Area.Visibility = Visibility.Hidden;
            // A zero height hides the tile strip, the same way unpurchased layer 3 content hides
            // it.
            Grid_Row_Tiles_Area.Height = new GridLength(0);
        }

        /// <summary>
        /// Left empty because the DoWork handler already applies its results on the UI thread
        /// through Dispatcher.Invoke.
        /// </summary>
        private void Get_My_Library_Data_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the filters keep their layout space; callers then
        /// make visible only the filters their view needs.
        /// </summary>
        private void Hide_Top_Filters()
        {
            Exams_combo_box.Visibility = Visibility.Hidden;
            Prefrences_combo_box.Visibility = Visibility.Hidden;
            Exam_Type_combo_box.Visibility = Visibility.Hidden;
            Paid_Cources.Visibility = Visibility.Hidden;
            Free_Cources.Visibility = Visibility.Hidden;
            Batch_Cources.Visibility = Visibility.Hidden;
            Live_Videos.Visibility = Visibility.Hidden;
            Upcoming_Videos.Visibility = Visibility.Hidden;
            Completed_Videos.Visibility = Visibility.Hidden;
            Live_Test_Filter.Visibility = Visibility.Hidden;
            Upcoming_Test_Filter.Visibility = Visibility.Hidden;
            Completed_Test_Filter.Visibility = Visibility.Hidden;
            Coupon_Available.Visibility = Visibility.Hidden;
            Coupon_Reedimed.Visibility = Visibility.Hidden;
            Coupon_Expired.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on the worker thread. For app id 531 it first loads the category settings, and
        /// Bottom_menu is read at the end of this method. It then loads the library list and hands
        /// both results to the UI thread.
        /// </summary>
        private void Get_My_Library_Data_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            if (App.clientdetails.appid == "531")
            {
                API_Response Categories_Responce = new API_Response() { status = false };
                API_Response Resource_Response = new API_Response { status = false };
                // The category data is fetched only when the cache is empty. The web domain is
                // fetched in both branches, so BASE_WEB_URL is rebuilt on every library visit,
                // with the staging suffix when App.Staging is set.
                if (App.Cache_Management.Master_Hit_Content_Data == null)
                {
                    Categories_Responce = API_Manager.Get_Master_Hit_Content();
                    var Web_Data = API_Manager.Get_web_data_Content().data as Master_web_data;
                    if(App.Staging)
                    API_Manager.BASE_WEB_URL = Web_Data.domain + "webstaging/";
                    else
                    API_Manager.BASE_WEB_URL = Web_Data.domain + "/";
                }
                else
                {
                    Categories_Responce.status = true;
                    Categories_Responce.data = App.Cache_Management.Master_Hit_Content_Data;
                    var Web_Data = API_Manager.Get_web_data_Content().data as Master_web_data;
                    if (App.Staging)
                        API_Manager.BASE_WEB_URL = Web_Data.domain + "webstaging/";
                    else
                        API_Manager.BASE_WEB_URL = Web_Data.domain + "/";
                }
                this.Dispatcher.Invoke(() =>
                {
                    // The returns here leave only this lambda. The library fetch below still runs
                    // after a category failure.
                    if (!Categories_Responce.status)
                    {
                        if (Helper.Check_Internet_Connection())
                        {
                            // A failure message containing "logged" is taken as a signed-out
                            // session and forces a logout. Any other failure with a working
                            // connection is dropped silently.
                            if (Categories_Responce.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(Categories_Responce.message); Forced_Log_Out();
                            }
                            return;
                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                            return;
                        }
                    }
                    if (Categories_Responce.data != null)
                    {
                        Master_Hit_Content_Data obj = Categories_Responce.data as Master_Hit_Content_Data;
                        // The category cache is written only on the first successful fetch; a
                        // cached copy is never overwritten here.
                        if (App.Cache_Management.Master_Hit_Content_Data == null)
                        {
                            App.Cache_Management.Master_Hit_Content_Data = obj;
                        }
                        Main_Categories = obj.master_cat;
                        All_Categories = obj.all_cat;
                        All_Course_Types = obj.course_type_master;
                        settings = obj.settings;
                        Bottom_menu = settings.bottom;
                    }

                });
            }
            API_Response res = new API_Response();
            res.status = true;
            
            // On a cache miss the server list is fetched and each course not yet stored for
            // App.User_ID is written to the local database; already present ids are skipped, so
            // repeated visits add no duplicates.
            if (App.Cache_Management.My_Library_Data == null)
            {
                res = API_Manager.Get_My_Library();
                My_Library_Data = res.data as List<Course_Data>;
                foreach (Course_Data data in My_Library_Data)
                {
                    if (!App.localDatabase.IfLibraryDataExist(App.User_ID, data.id))
                    {
                        App.localDatabase.Insert_Course_Data(App.User_ID, data.id, data.expiry_date, data.purchase_date, data.validity, data.is_purchased, data.title);
                    }
                }
            }
            else
            {
                // res.status keeps the true set above, so cached data is treated as a success.
                res.data = App.Cache_Management.My_Library_Data;
            }
            this.Dispatcher.Invoke(() =>
            {
                // Any exception inside this block is swallowed. The filter setup after the catch
                // still runs, so the top bar is set even when building the tiles fails.
                try
                {
                    // A server failure that is not a logout becomes an empty list, so the view
                    // still builds with no courses. Only a lost connection or a logout stops the
                    // rest of this lambda, including the filter setup below.
                    if (!res.status)
                    {
                        if (Helper.Check_Internet_Connection())
                        {
                            if (res.message.ToLower().Contains("logged"))
                            {
                                MessageBox.Show(res.message); Forced_Log_Out(); return;
                            }
                            else
                                res.data = new List<Course_Data>();
                        }
                        else
                        {
                            MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                            return;
                        }
                    }
                    My_Library_Data = res.data as List<Course_Data>;
                    // The cache is written only when it was empty and the fetch succeeded, so
                    // after a failed fetch the next visit asks the server again.
                    if (App.Cache_Management.My_Library_Data == null && res.status)
                    { 
                         App.Cache_Management.My_Library_Data = res.data as List<Course_Data>;
                    }  

                    // Splits My_Library_Data into the lists that the paid and free tab handlers
                    // display. This must run before either handler is clicked.
                    Differentiate_Free_Paid_and_Paid_Course();
                    if (!course_purchasing_redirection)
                    {
                        // Set by the add-to-library flow, so a freshly added free course opens on
                        // the Free tab; the flag is reset at once so later visits default to Paid.
                        if (redirected_from_free_courses)
                        {
                            Free_Cources_Click(Free_Cources, null);
                            redirected_from_free_courses = false;
                        }
                        else
                            Paid_Cources_Click(Paid_Cources, null);
                    }
                    else
                    {
                        // Purchase redirection path: rebuilds the shop tiles, clears the selection
                        // and clicks the first tile. If Tiles_Area is empty, Children[0] throws,
                        // the catch absorbs it and course_purchasing_redirection stays true.
                        Display_Shop_Course_Tiles();
                        Selected_Tile = null;
                        Button btn = Tiles_Area.Children[0] as Button;
                        if (btn != null)
                            btn.PerformClick();
                        course_purchasing_redirection = false;
                    }
                }
                catch (Exception)
                {
                }
                
                Hide_Top_Filters();
                // App id 531 hides the paid and free tabs after Hide_Top_Filters has hidden
                // everything. Other apps show them again.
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
                // The batch tab is collapsed only when the bottom menu setting batch_course is
                // "0".
                if (Bottom_menu.batch_course == "0")
                {
                    Batch_Cources.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Batch_Cources.Visibility = Visibility.Visible;
                }
            });
        }

        /// <summary>
        /// Runs after the tile worker has filled one of the content fields. Everything happens on
        /// the UI thread because it creates and re-parents WPF controls.
        /// </summary>
        private void Load_Data_To_UI_After_Getting_Shop_Courses()
        {
            this.Dispatcher.Invoke(() =>
            {
                // The current displayer is reused when a further page is being appended, or when
                // FAQ, overview, folder or PDF data is loaded. Otherwise a clone is made so the
                // previous view can stay on the navigation stack.
                Partial_View.Book_Details_Viewer book_displayer = Is_Loading_More_Data || Course_FAQ_List != null || Course_Overview_Data != null || Folder_Data_List != null || NewPdfDataList != null ? this.book_Displayer : this.book_Displayer.Clone();
                // After a folder click a fresh clone is always used, whatever the choice above.
                if(is_Folder_Click)
                {
                    book_displayer = this.book_Displayer.Clone();
                }
                // Only the first non-null field in this order is applied: course master data, FAQ,
                // batch list, folder list, then overview. NewPdfDataList is not assigned to the
                // displayer here.
                if (Course_Master_Data != null)
                {
                    book_displayer.Course_Master_Data = Course_Master_Data;
                }
                else if (Course_FAQ_List != null)
                {
                    book_displayer.Course_FAQ = Course_FAQ_List;
                }
                else if (Batch_Course_List != null)
                {
                    book_displayer.Combo_Course_List = Batch_Course_List;
                }
                else if (Folder_Data_List != null)
                {
                    book_displayer.Folder_Data_Details = Folder_Data_List;
                }
                else if(Course_Overview_Data != null)
                {
                    book_displayer.Course_OverView = Course_Overview_Data;
                }                
                // The first load of a new view records its tile, calling place and heading, then
                // clears Is_New_Window. Later pages and other tiles go through the else branch,
                // which records them too, so a load more fetches the list that is shown.
                if (!Is_Loading_More_Data && Is_New_Window)
                {
                    book_displayer.Loaded_With_Tile = Selected_Tile;
                    book_displayer.Page_Loaded_Type = API_Calling_Place;
                    book_displayer.Tag = Page_Heading.Text;
                    this.book_Displayer = book_displayer;
                    Is_New_Window = false;
                    // Course content type "0" is managed as a window and tile; any other type is
                    // managed as a folder.
                    if(Course_Details.course_detail.content_type == "0")
                    Add_And_Manage_Window_and_Tile(book_displayer);
                    else
                    Add_And_Manage_Folder_and_Tile(book_displayer);
                    Hide_Top_Filters();
                    Shop_Course_Search.Visibility = Visibility.Hidden; // Adding Serach Option
                    // Later tile loads see is_Folder_Click and get a fresh clone. In
                    // Hit_Get_Course_Master_Data_API it also routes non-"0" content types to the
                    // folder API.
                    is_Folder_Click = true;
                }
                else
                {
                    // Used for load-more pages and later tiles. The displayer replaces whatever
                    // Display_Area shows and the loading flag is cleared, so the next scroll can
                    // ask for another page.
                    book_displayer.Loaded_With_Tile = Selected_Tile;
                    book_displayer.Page_Loaded_Type = API_Calling_Place;
                    this.book_Displayer = book_displayer;
                    Display_Area.Children.Clear();
                    Display_Area.Children.Add(book_displayer);
                    Is_Loading_More_Data = false;
                    // Removes the top entry of Display_Windows before the displayer is handed to
                    // the manage call below, so the replaced view is taken off first.
                    Display_Windows.Pop();
                    if (Course_Details.course_detail.content_type == "0")
                    {
                        book_displayer.Tag = Page_Heading.Text;
                        Add_And_Manage_Window_and_Tile(book_displayer);
                    }
                    else
                    {
                        book_displayer.Tag = Page_Heading.Text;
                        Add_And_Manage_Folder_and_Tile(book_displayer);
                    }
                }
                // At layer 3 a purchased course gets its content tiles rebuilt. The first tile is
                // clicked and tiles with no matching resources are hidden. Unpurchased courses get
                // no tile strip.
                if (Current_Layer == 3)
                {
                    if (Course_Details.course_detail.is_purchased == "1")
                    {
                        Display_Shop_Course_Tiles();
                        (Tiles_Area.Children[0] as Button).PerformClick();
                        Filter_Course_Layer_3_Tiles(Course_Master_Data.list);
                    }
                    else
                    {
                        Tiles_Area.Children.Clear();
                        Grid_Row_Tiles_Area.Height = new GridLength(0);
                    }
                }
            });
        }

        /// <summary>
        /// Hides each content-type tile whose file types match none of the resources; the "all"
        /// button is left as is. Example: a "video" tile maps to "3,10" and stays visible if any
        /// resource has file_type "3" or "10".
        /// </summary>
        private void Filter_Course_Layer_3_Tiles(List<Shop_Course_Content> Resource_List)
        {
            foreach(var item in Tiles_Area.Children)
            {
                if(item is Button)
                {
                    var Button = item as Button;
                    if(Button.Content.ToString().Trim().ToLower() != "all")
                    {
                        var Tile = Button.Tag as Tile;
                        // An unmapped tile type gives "", which splits into one empty entry, so
                        // that tile stays visible only if some resource has an empty file_type.
                        if (!Tile_Type_TO_File_Type(Tile.type).Split(',').Any(y => Resource_List.Any(x => x.file_type == y)))
                        {
                            Button.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            // click_once is cleared once a visible typed tile is found, and also
                            // whenever a child is not a Button.
                            if(click_once)
                            click_once = false;
                        }
                    }
                }
                else
                click_once = false;
            }
        }

        /// <summary>
        /// Returns the comma-separated file_type codes that Filter_Course_Layer_3_Tiles compares
        /// with each resource. Unknown tile types return an empty string.
        /// </summary>
        private string Tile_Type_TO_File_Type(string Tile_Type)
        {
            var File_Type = "";
            switch(Tile_Type)
            {
                case "pdf":
                    File_Type = "1";
                    break;
                case "video":
                    File_Type = "3,10";
                    break;
                case "test":
                    File_Type = "t";
                    break;
                case "subjective":
                    File_Type = "st";
                    break;
                case "image":
                    File_Type = "6";
                    break;
                case "concept":
                    File_Type = "7";
                    break;
                case "link":
                    File_Type = "11,8";
                    break;
                case "audio":
                    File_Type = "13";
                    break;
            }
            return File_Type;
        }

        /* Layer Layout While Clicking A tile [START] */
        private void Get_Shop_Coruse_Content_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Selected_Tile.revert_api must contain '#' followed by an
            // integer, or Split or int.Parse throws.
            API_Calling_Place = 1;
            var val = int.Parse(Selected_Tile.revert_api.Split('#')[1]);
            App.isSubjectSkip = val == 1 ? true : false;
            // The code after '#' picks the layer and ids. "x#1" gives isSubjectSkip true, subject
            // 0, topic -1 and layer 2; "x#3" gives subject 0, topic 0 and layer 3; any other
            // number gives -1, -1 and layer 1.
            int topic_id = val == 3 ? 0 : -1;
            int subject_id = val == 3 || val == 1 ? 0 : -1;
            val = val == 3 ? 3 : val == 1 ? 2 : 1;
            // The returned response is not used; the call's result reaches the UI only through the
            // window fields filled on the UI thread.
            Hit_Get_Course_Master_Data_API(val, topic_id, subject_id);
            Load_Data_To_UI_After_Getting_Shop_Courses();
        }

        /// <summary>
        /// Fetches one page for the selected tile, or replays the cached data. The page is merged
        /// into a Cache_Layer_Data entry in App.Cache_Management, and Is_Page_Loading_Completed is
        /// true only when no further page remains.
        /// </summary>
        private API_Response Hit_Get_Course_Master_Data_API(int current_Layer, int topic_id, int subject_id)
        {
            Is_Page_Loading_Completed = false;
            API_Response res = new API_Response { status = false };
            // The cache key is the course id, subject, topic, layer, revert_api, tile id and tile
            // type together. Each entry starts at page 1 and keeps its own page counter.
            Cache_Layer_Data pre_data = App.Cache_Management.Cache_Layer_Data_List.Where(x => x.Course_ID == int.Parse(Course_Details.course_detail.id)
            && x.Subject_ID == subject_id && x.Topic_ID == topic_id && x.Current_Layer == current_Layer && x.Revert_API == Selected_Tile.revert_api && x.Tile_ID == int.Parse(Selected_Tile.id)
            && x.Tile_Type == Selected_Tile.type).FirstOrDefault();
            if (pre_data == null)
            {
                pre_data = new Cache_Layer_Data
                {
                    Course_ID = int.Parse(Course_Details.course_detail.id),
                    Subject_ID = subject_id,
                    Topic_ID = topic_id,
                    Current_Layer = current_Layer,
                    Revert_API = Selected_Tile.revert_api,
                    Tile_ID = int.Parse(Selected_Tile.id),
                    Tile_Type = Selected_Tile.type,
                    Page_Number = 1,
                };
                App.Cache_Management.Cache_Layer_Data_List.Add(pre_data);
            }
            // Once an entry is complete no request is made and its stored data is replayed as a
            // successful response. Normal content, or any load before a folder click, uses the
            // course master API; otherwise the folder API is called with the entry's page.
            if (pre_data.Is_Loadning_Completed == false)
            {
                if (Course_Details.course_detail.content_type == "0" || !is_Folder_Click)
                res = API_Manager.Get_Cources_Master_Data(int.Parse(Course_Details.course_detail.id), subject_id, topic_id, current_Layer, Selected_Tile.revert_api, int.Parse(Selected_Tile.id), Selected_Tile.type, pre_data.Page_Number);
                else
                res = API_Manager.Get_Folder_Details(int.Parse(Course_Details.course_detail.id), int.Parse(Selected_Tile.id), Selected_Tile.revert_api, 0, pre_data.Page_Number , 0);
            }
            else
            {
                res.status = true;
                res.data = pre_data.Layer_Data;
            }
            // The rest runs on the UI thread because it writes window fields and may show the
            // no-data view.
            this.Dispatcher.Invoke(() =>
            {
                if (!res.status)
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        if (res.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(res.message); Forced_Log_Out(); return;
                        }
                        // A non-logout failure keeps the entry incomplete, so the next visit
                        // retries, and shows the no-data view in the current displayer.
                        pre_data.Is_Loadning_Completed = false;
                        No_Data_Found_bookdiplayer();
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                        return;
                    }
                }
                if (res.data != null)
                {
                    // This sets the window field that matches the response type. The branches
                    // below choose what to do from whichever field is non-null.
                    Convert_Course_Master_Sub_Data_To_Respective_Type(res);

                    switch (pre_data.Is_Loadning_Completed)
                    {
                        case false:


                            if (Course_Master_Data != null)
                            {
                                var layer_res_data = JsonConvert.DeserializeObject<Course_Master_Data>(JsonConvert.SerializeObject(res.data));
                                var cache_data = pre_data.Layer_Data as Course_Master_Data;
                                cache_data = cache_data == null ? new Course_Master_Data { } : cache_data;
                                cache_data.layer = current_Layer.ToString();

                                // A page ends the list when it is empty, shorter than res.limit,
                                // or when limit is 0. Example: with limit 20, a page of 20 moves
                                // to page 2, and a later page of 7 marks the entry complete.
                                if (layer_res_data.list.Count == 0 || res.limit > layer_res_data.list.Count || res.limit == 0)
                                {
                                    pre_data.Is_Loadning_Completed = true;
                                    Is_Page_Loading_Completed = true;
                                }
                                else
                                {
                                    pre_data.Page_Number += 1;
                                }
                                // New items are appended only if their id is not already cached,
                                // so a repeated page adds no duplicates.
                                layer_res_data.list.Where(x => !cache_data.list.Any(y => y.id == x.id)).ToList().ForEach(x =>
                                {
                                    cache_data.list.Add(x);
                                });
                                // Course_Master_Data.list now points at the cached list, so the
                                // displayer shows every page loaded so far, not just the latest
                                // one.
                                Course_Master_Data.list = cache_data.list;
                                pre_data.Layer_Data = cache_data;
                            }
                            else if (Batch_Course_List != null)
                            {
                                var layer_res_data = JsonConvert.DeserializeObject<List<Course_Data>>(JsonConvert.SerializeObject(res.data));
                                var cache_data = pre_data.Layer_Data as List<Course_Data>;
                                cache_data = cache_data == null ? new List<Course_Data>() : cache_data;

                                if (layer_res_data.Count == 0 || res.limit > layer_res_data.Count || res.limit == 0)
                                {
                                    pre_data.Is_Loadning_Completed = true;
                                    Is_Page_Loading_Completed = true;
                                }
                                else
                                {
                                    pre_data.Page_Number += 1;
                                }
                                layer_res_data.Where(x => !cache_data.Any(y => y.id == x.id)).ToList().ForEach(x =>
                                {
                                    cache_data.Add(x);
                                });
                                Batch_Course_List = cache_data;
                                pre_data.Layer_Data = cache_data;
                            }
                            else if (Folder_Data_List != null)
                            {
                                // Folder, PDF, FAQ and overview data come as a single page, so
                                // they are stored whole and marked complete at once.
                                pre_data.Layer_Data = res.data;
                                pre_data.Is_Loadning_Completed = true;
                                Is_Page_Loading_Completed = true;
                            }
                            else if (NewPdfDataList != null)
                            {
                                pre_data.Layer_Data = res.data;
                                pre_data.Is_Loadning_Completed = true;
                                Is_Page_Loading_Completed = true;
                            }
                            else if (Course_FAQ_List != null || Course_Overview_Data != null)
                            {
                                pre_data.Layer_Data = res.data;
                                pre_data.Is_Loadning_Completed = true;
                                Is_Page_Loading_Completed = true;
                            }
                            break;
                        // Replayed cache data only needs the completion flag, since the entry
                        // already holds every page.
                        case true:
                            Is_Page_Loading_Completed = true;
                            break;

                    }
                }

            });
            // The response is returned before the UI-thread work finishes only if
            // Dispatcher.Invoke runs asynchronously; Invoke waits, so the fields are set by this
            // point.
            return res;
        }

        /// <summary>
        /// Must run on the UI thread. It replaces the displayer's content with a centered image and
        /// a "No Data Found." label.
        /// </summary>
        public void No_Data_Found_bookdiplayer()
        {
            book_Displayer.Content_Holder.Children.Clear();
            Grid no_data_found_grid = new Grid();
            no_data_found_grid.HorizontalAlignment = HorizontalAlignment.Center;
            no_data_found_grid.VerticalAlignment = VerticalAlignment.Center;
            no_data_found_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(400) });
            no_data_found_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100) });
            Image No_Data_Image = new Image();
            No_Data_Image.Width = 200;
            No_Data_Image.Height = 200;
            No_Data_Image.Source = Helper.GetImageFromResource("Images/No_Data.png");
            No_Data_Image.VerticalAlignment = VerticalAlignment.Center;
            No_Data_Image.HorizontalAlignment = HorizontalAlignment.Center;
            RenderOptions.SetBitmapScalingMode(No_Data_Image, BitmapScalingMode.HighQuality);
            No_Data_Image.VerticalAlignment = VerticalAlignment.Center;
            No_Data_Image.HorizontalAlignment = HorizontalAlignment.Center;
            TextBlock No_data_found_txt = new TextBlock();
            No_data_found_txt.Text = "No Data Found.";
            No_data_found_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#222"));
            No_data_found_txt.FontSize = 20;
            No_data_found_txt.FontWeight = FontWeights.Bold;
            No_data_found_txt.VerticalAlignment = VerticalAlignment.Center;
            No_data_found_txt.HorizontalAlignment = HorizontalAlignment.Center;
            // Neither child is given a row, so both sit in the first 400-pixel row. This 203-pixel
            // top margin pushes the text just under the centered 200-pixel image.
            No_data_found_txt.Margin = new Thickness(0, 203, 0, 0);
            no_data_found_grid.Children.Add(No_Data_Image);
            no_data_found_grid.Children.Add(No_data_found_txt);
            book_Displayer.Content_Holder.Children.Add(no_data_found_grid);
        }

        /// <summary>
        /// Same no-data view, built into Display_Area instead of the current book displayer; must
        /// also run on the UI thread.
        /// </summary>
        public void No_Data_Found_diplayarea()
        {
            Display_Area.Children.Clear();
            Grid no_data_found_grid = new Grid();
            no_data_found_grid.HorizontalAlignment = HorizontalAlignment.Center;
            no_data_found_grid.VerticalAlignment = VerticalAlignment.Center;
            no_data_found_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(400) });
            no_data_found_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100) });
            Image No_Data_Image = new Image();
            No_Data_Image.Width = 200;
            No_Data_Image.Height = 200;
            No_Data_Image.Source = Helper.GetImageFromResource("Images/No_Data.png");
            No_Data_Image.VerticalAlignment = VerticalAlignment.Center;
            No_Data_Image.HorizontalAlignment = HorizontalAlignment.Center;
            RenderOptions.SetBitmapScalingMode(No_Data_Image, BitmapScalingMode.HighQuality);
            No_Data_Image.VerticalAlignment = VerticalAlignment.Center;
            No_Data_Image.HorizontalAlignment = HorizontalAlignment.Center;
            TextBlock No_data_found_txt = new TextBlock();
            No_data_found_txt.Text = "No Data Found.";
            No_data_found_txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#222"));
            No_data_found_txt.FontSize = 20;
            No_data_found_txt.FontWeight = FontWeights.Bold;
            No_data_found_txt.VerticalAlignment = VerticalAlignment.Center;
            No_data_found_txt.HorizontalAlignment = HorizontalAlignment.Center;
            No_data_found_txt.Margin = new Thickness(0, 203, 0, 0);
            no_data_found_grid.Children.Add(No_Data_Image);
            no_data_found_grid.Children.Add(No_data_found_txt);
            Display_Area.Children.Add(no_data_found_grid);
        }

        /* Layer Layout While Clicking A tile [END] */
        /* Book Purchasing And Adding To Library Event [START] */
        private void Book_Displayer_Add_To_Library_Click(object sender, EventArgs e)
        {
            // The clicked displayer is kept in a window field because the worker's DoWork handler
            // gets no reference to it.
            Current_Book_Displayer = sender;
            LoadingBackgroundWorker obj = new LoadingBackgroundWorker(null);
            obj.Owner = this;
            obj.DoWork += Add_To_Library_Through_API_DoWork;
            obj.RunWorkerComplete += Add_To_Library_Through_API_RunWorkerComplete;
            obj.Show();
        }

        private void Add_To_Library_Through_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Calls the add-to-library API on the worker thread with the course id of the displayer
        /// saved in Current_Book_Displayer, then reports on the UI thread.
        /// </summary>
        private void Add_To_Library_Through_API_DoWork(object sender, DoWorkEventArgs e)
        {
            var book_displayer = Current_Book_Displayer as Partial_View.Book_Details_Viewer;
            var add_to_library_responce_parms = API_Manager.Add_To_Library(book_displayer.Course_Details.course_detail.id);
            this.Dispatcher.Invoke(() =>
            {
                if (!add_to_library_responce_parms.status)
                {
                    if (Helper.Check_Internet_Connection())
                    {
                        // Unlike the other handlers, a logout message is only shown here and no
                        // forced logout follows; other failures with a working connection return
                        // without a message.
                        if (add_to_library_responce_parms.message.ToLower().Contains("logged"))
                        {
                            MessageBox.Show(add_to_library_responce_parms.message);
                        }
                        return;
                    }
                    else
                    {
                        MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information", MessageBoxButton.OK);
                        return;
                    }
                }
                // On success the course is marked purchased in the cache and the library is
                // reloaded with the free-course flag set, so the Free tab opens with the new
                // course.
                if (add_to_library_responce_parms.data != null)
                {
                    MessageBox.Show("Course has been added to My Library.\nClick OK to Open Content.", "Information", MessageBoxButton.OK);
                    App.Cache_Management.Course_Purchased(book_displayer.Course_Details.course_detail.id);
                    redirected_from_free_courses = true;
                    Grid_My_Library_MouseDown(null, null);
                }
                else
                {
                    // A success status with no data is reported with the server's message.
                    MessageBox.Show(add_to_library_responce_parms.message);
                    return;
                }
            });
        }

        /// <summary>
        /// Marks the displayer and the cache as purchased, then reloads the library in redirection
        /// mode before adding the displayer's window and tile.
        /// </summary>
        private void Purchasing_Or_Adding_Course_Finished_UI_Loading(Partial_View.Book_Details_Viewer book_displayer)
        {
            book_displayer.Change_Book_Purchase_Status();
            App.Cache_Management.Course_Purchased(book_displayer.Course_Details.course_detail.id);
            // This flag makes Grid_My_Library_MouseDown keep the current tiles and sends the
            // library load down its shop-tile path, which clears it again.
            course_purchasing_redirection = true;
            Grid_My_Library_MouseDown(My_Library, null);
            Add_And_Manage_Window_and_Tile(book_displayer);
        }
        /* Book Purchasing And Adding To Library Event [END] */

        /*Get Chapter From API Layer [START] */
        private void Get_Chapter_List_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Left empty; no completion work is attached.
        /// </summary>
        private void Get_All_Chapter_Meta_Info_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        /*Get Chapter From API Layer [END] */
    }
}
