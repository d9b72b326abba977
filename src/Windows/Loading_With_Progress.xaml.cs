using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Shown while a file downloads; the dashboard sets Progress (0-100) as it goes and closes
    /// the window when the download ends.
    /// </summary>
    public partial class Loading_With_Progress : Window
    {
        public Loading_With_Progress()
        {
            InitializeComponent();
        }

        public int Progress
        {
            set
            {
                Progress_Bar.IsIndeterminate = false;
                Progress_Bar.Value = value;
                Percent_Text.Text = "Downloading... " + value + "%";
            }
        }
    }
}
