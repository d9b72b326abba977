/*
 * Shows the user's courses as chat rooms in a list, taken from API_Response.data, with a search
 * box that filters them by title. Clicking a room opens a Chat_section_control for it in the
 * messages panel, replacing any room already open. PDF and link events from the open room are
 * raised again with this section as sender. The logo is loaded from App.clientdetails.logopath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using WelneNia.Controls;
using WelneNia.Models;
namespace WelneNia.Partial_View
{
    /// <summary>
    /// Interaction logic for Chat_section.xaml
    /// </summary>
    public partial class Chat_section : UserControl
    {
        public string Group_Name, Name, Mobile, Course_Id, Id;
        Course_Data Courses;
        List<Course_Data> My_Library_Data;
        public Chat_section(string group_name, string name, string mobile, string course_id, string id,API_Response aPI_Response)
        {
            InitializeComponent();
            Group_Name = group_name;
            Name = name;
            Mobile = mobile;
            Course_Id = course_id;
            Id = id;
            student_name.Content = name;
            // The as cast gives null when data is not a List<Course_Data>. The room list then
            // stays empty, No_messages stays visible, and searching shows nothing.
            My_Library_Data = (aPI_Response.data as List<Course_Data>);
            // new Uri throws when logopath is not a valid absolute URI.
            BitmapImage myBitmapImage = new BitmapImage(new Uri(App.clientdetails.logopath));
            App_logo.Source = myBitmapImage; 

            ChatMessagesStackPanel.Children.Clear();
            if (My_Library_Data != null)
            {
                No_messages.Visibility = Visibility.Collapsed;
                // Every room control is wired to the same click handler, as in the search rebuild
                // below.
                foreach (var item in My_Library_Data)
                {
                    Messages_Control messages_ = new Messages_Control(item);
                    messages_.boder_click += Messages_Control_boder_click;
                    ChatMessagesStackPanel.Children.Add(messages_);
                }
            }
        }

        /// <summary>
        /// A room's PDF or link click, handed on to the dashboard (App holds the address).
        /// </summary>
        public event EventHandler On_savepdf_toDashBoard;
        public event EventHandler On_saveLink_toDashBoard;

        private void Messages_Control_boder_click(object sender, EventArgs e)
        {
            welcome_box.Visibility = Visibility.Collapsed;
            var course = (sender as Messages_Control).course;
            // Combines the clicked course's title and id with this section's Id, Name and Mobile.
            var m = new Chat_section_control(course.title, course.id,Id, Name, Mobile);
            m.On_savepdf += (s, ev) => On_savepdf_toDashBoard?.Invoke(this, ev);
            m.On_openWebViewLink += (s, ev) => On_saveLink_toDashBoard?.Invoke(this, ev);
            // Clearing first keeps only one room open at a time.
            MessagesStackPanel.Children.Clear();
            MessagesStackPanel.Children.Add(m);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Lowercases both sides for a case-insensitive Contains match. Empty text matches every
        /// title, which restores the full list. The room list is rebuilt on each keystroke.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var searchText = SearchTextBox.Text.ToLower();
            ChatMessagesStackPanel.Children.Clear();
            if (My_Library_Data == null)
                return;
            foreach (var item in My_Library_Data.Where(x=>x.title.ToLower().Contains(searchText)).ToList())
            {
                Messages_Control messages_ = new Messages_Control(item);
                messages_.boder_click += Messages_Control_boder_click;
                ChatMessagesStackPanel.Children.Add(messages_);
            }
        }
    }
}
