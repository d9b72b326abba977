using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Asks for the text of a bookmark at the given video time ("H:mm:ss"); ShowDialog() is true
    /// when it is saved.
    /// </summary>
    public partial class Add_Bookmark_Window : Window
    {
        public Add_Bookmark_Window(string current_video_time)
        {
            InitializeComponent();
            Time_Text.Text = "Bookmark at " + current_video_time;
        }

        public string Bookmark_Text
        {
            get { return Bookmark_Box.Text.Trim(); }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
