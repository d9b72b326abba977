using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Models;
using WelneNia.Partial_View;

namespace WelneNia
{
    public partial class Dashboard_Window : Window
    {
        /// <summary>
        /// Ends the session: the stored token and user settings and the cached data are cleared,
        /// and the program closes (there is no sign-in window to return to). Worker threads call
        /// this too, so it moves itself to the UI thread.
        /// </summary>
        private void Forced_Log_Out()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(Forced_Log_Out);
                return;
            }
            Properties.Settings.Default.CST_ID = "";
            Properties.Settings.Default.USER_ID = "";
            Properties.Settings.Default.User_Profile = "";
            Properties.Settings.Default.Save();
            App.Cache_Management.Clear_Cache();
            App.Cache_Management.User_Profile = null;
            // Shutdown closes every window, open players and dialogs included; closing this one
            // saves the emptied cache (Window_Closing).
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Called once per course type with that type's search result. The courses are gathered
        /// in searched (each id once); after the last type the list, or "No Data Found.", is shown.
        /// </summary>
        private void Create_Course_Panel(API_Response response, bool is_last, int type_index, ref List<Course_Data> searched)
        {
            if (response.status && response.data is List<Course_Data> courses)
            {
                foreach (Course_Data course in courses)
                {
                    if (!searched.Any(x => x.id == course.id))
                    {
                        searched.Add(course);
                    }
                }
            }

            // The caller's is_last is false whenever one type's search failed, so the last type
            // is told by its index.
            if (type_index != All_Course_Types.Count)
            {
                return;
            }
            if (searched.Count == 0)
            {
                No_Data_Found_diplayarea();
                return;
            }
            Book_Package_List_Viewer result_viewer = new Book_Package_List_Viewer(searched, false, false) { Tag = Page_Heading.Text };
            result_viewer.Book_Click += Book_List_Viewer_Book_Click;
            Add_And_Manage_Window_and_Tile(result_viewer);
        }

        private void Get_Purchase_History_From_API_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = API_Manager.Get_Purchase_History();
        }

        /// <summary>
        /// Lists the user's purchases in the display area, one row per purchase.
        /// </summary>
        private void Get_Purchase_History_From_API_RunWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            API_Response res = e.Result as API_Response;
            if (res.status && (res.data as List<Purchase_History_Data>).Count != 0)
            {
                Display_Area.Children.Clear();
                Display_Area.Children.Add(new DataGrid { ItemsSource = res.data as List<Purchase_History_Data>, IsReadOnly = true, Margin = new Thickness(10) });
            }
            else if (res.status || !res.message.ToLower().Contains("logged"))
            {
                No_Data_Found_diplayarea();
                if (!Helper.Check_Internet_Connection())
                {
                    MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                }
            }
            else
            {
                MessageBox.Show(res.message);
                Forced_Log_Out();
            }
        }
    }
}
