using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelneNia
{
    /// <summary>
    /// The head of a test window: picture, title, whether it was attempted, and its start, end
    /// and result times (unix seconds, shown on the platform's +5:30 clock).
    /// </summary>
    public partial class Test_Card : UserControl
    {
        public Test_Card()
        {
            InitializeComponent();
        }

        public void Show(string title, string status, string result_date, long start_date, long end_date, ImageSource image)
        {
            Test_Image.Source = image;
            Test_Title.Text = title;
            Status_Text.Text = status;
            Start_Text.Text = "Starts: " + Time_Text(start_date);
            End_Text.Text = "Ends: " + Time_Text(end_date);
            long result;
            Result_Text.Text = "Result: " + (long.TryParse(result_date, out result) ? Time_Text(result) : "-");
        }

        private static string Time_Text(long unix_seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unix_seconds).AddHours(5).AddMinutes(30).ToString("dd MMM,yyyy hh:mm tt");
        }
    }
}
