/*
 * Holds the state that the dashboard window's partial declarations share, declares its
 * constructor, and defines Window_History, the entry type of the back stack. The constructor only
 * builds the UI. Loading starts when the window raises Loaded, through a LoadingBackgroundWorker
 * owned by the window. Display_Windows holds Window_History entries, whose tile, layer, book and
 * folder properties correspond to the window's Selected_Tile, Current_Layer, Parent_Book,
 * Recent_Book, Parent_folder and Recent_folder fields. Most fields start at their default (null, 0
 * or false).
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;

namespace WelneNia
{
    /// <summary>
    /// The dashboard's state and its constructor.
    /// </summary>
    public partial class Dashboard_Window : Window
    {
        private User_Data User_Profile_Details;
        private Course_Details_Data Course_Details;
        private Shop_Course_Content Current_Selected_Stream, Current_Selected_Resource;
        private FileResult Current_Selected_folder;
        private string Current_Stream_Id, Current_Playing_Video_URL, TestId, Test_Course_ID, filePath, local_url, Recent_Resource_Name, PDF_Downloading_Link, video_token, subjective_test_link, pdf_saving_location, Shop_Course_Search_String;
        /// <summary>
        /// A fixed file name in the user's temp folder, so the same path is used on every run.
        /// </summary>
        private string Temp_PDF_File_Path = Path.Combine(Path.GetTempPath(), "WelneNia_download.tmp");
        private Window Current_Open_Window;
        private Subjective_Test_Series_Controls test_Series_Controls;
        private Course_Data Recent_Book, Parent_Book;
        private FolderResult Recent_folder, Parent_folder;
        private Book_Details_Viewer book_Displayer, book_Displayer1;
        private Book_Package_List_Viewer book_List_Viewer;
        private object Current_Book_Displayer;
        /// <summary>
        /// Created empty here so pushes need no null check; the newest entry is on top.
        /// </summary>
        private Stack<Window_History> Display_Windows = new Stack<Window_History>();
        private Tile Selected_Tile;
        private Course_Master_Data Course_Master_Data;
        private List<Course_FAQ_Data> Course_FAQ_List;
        private List<Course_Data> Batch_Course_List, My_Library_Data, Current_Package_List;
        /// <summary>
        /// These three start as empty lists, while My_Library_Data and Batch_Course_List start
        /// null, so only these three can be read or added to before any data arrives.
        /// </summary>
        private List<Course_Data> My_Library_Batch_Course_list = new List<Course_Data>(), My_Library_Free_Course_List = new List<Course_Data>(), My_Library_Paid_Course_List = new List<Course_Data>();
        private Course_Overview_Data Course_Overview_Data;
        private Folder_data Folder_Data_List;
        private List<NewPdfData> NewPdfDataList;
        private List<MasterCat> Main_Categories;
        private List<AllCat> All_Categories;
        /// <summary>
        /// Create_Course_Panel treats the search whose type_index equals this list's Count as the
        /// last one, so the list must hold every course type before searches start. While it is
        /// empty here, its Count is 0.
        /// </summary>
        private List<CourseTypeMaster> All_Course_Types = new List<CourseTypeMaster>();
        private CourseTypeMaster Selected_Course_Type;
        private List<Course_Language> shop_Filter_Languages;
        private Shop_Filters Shop_Filters;
        private Side_Menu Side_Menu_Control;
        private Button Shop_Tile_Button;
        private Loading_With_Progress PDF_Downloader_And_Displayer;
        private Bottom Bottom_menu;
        private Left_Menu Left_menu;
        private Master_Settings settings;
        private Subjective_test_Model subjective_Test_Model;
        private List<Test_Series_Data> Live_Test_Seriese_List;
        private List<Live_Video_Data_New> Live_Videos_List;
        private Live_Video_Data_New Recent_Live_Video_Data;
        /// <summary>
        /// Every one of these starts at 0. Shop_Course_Searching_Page below is the only int field
        /// given a start value.
        /// </summary>
        private int Sub_Cat_ID, Current_Layer, Selected_Subject_ID, Selected_Topic_ID, API_Calling_Place, firsttime, current_Live_Test_Type, Live_Test_Page, Current_Live_Video_Type, Live_Video_Page, Coupon_Type_Opening;
        /// <summary>
        /// Starts at 1, not 0 like the other int fields, so the first search page is page 1.
        /// </summary>
        private int Shop_Course_Searching_Page = 1;
        /// <summary>
        /// All these flags start false; only homemenu below starts true.
        /// </summary>
        private bool Combo_Course, Book_Refreshed, Is_Shop_Book_Refreshing_Needed, Grid_Shop_Clicked, is_Folder_Click, is_coupon_available, redirected_from_free_courses, back_button, Is_Loading_More_Data, Is_Page_Loading_Completed, chat_Save_PDF, isSubjectTopicSkip, course_purchasing_redirection, click_once, Live_Test_Completed, Live_Loading_Completed;
        // False only while a side-menu page is shown; Back then goes to My Library first.
        private bool homemenu = true;

        /// <summary>
        /// The player's load error ("" when the video played); the caller shows "Unable to play
        /// video" when it is set.
        /// </summary>
        public string Video_Player_Error { get; set; }

        public Dashboard_Window()
        {
            InitializeComponent();
            // The start-up worker waits for Loaded: a window not yet shown cannot own a dialog.
            Loaded += (sender, e) =>
            {
                // The owner is this window, which Loaded guarantees is shown. Both handlers are
                // attached before Show is called.
                LoadingBackgroundWorker worker = new LoadingBackgroundWorker(null) { Owner = this };
                worker.DoWork += User_And_My_Library_Data_Loading_DoWork;
                worker.RunWorkerComplete += User_And_My_Library_Data_Loading_RunWorkerComplete;
                worker.Show();
            };
        }
    }
}

namespace WelneNia.Models
{
    /// <summary>
    /// One view on the dashboard's back stack, with the tiles and course state to restore.
    /// </summary>
    public class Window_History
    {
        public List<Button> Tile_Buttons { get; set; }
        public UIElement Display_Window { get; set; }
        public Tile Selected_Tile { get; set; }
        public int Current_Layer { get; set; }
        public Course_Data Parent_Book { get; set; }
        public Course_Data Recent_Book { get; set; }
        public FolderResult Parent_folder1 { get; set; }
        public FolderResult Recent_folder1 { get; set; }
    }
}
