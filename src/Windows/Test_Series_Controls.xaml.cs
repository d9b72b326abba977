using System;
using System.Windows;
using System.Windows.Media;

namespace WelneNia
{
    /// <summary>
    /// An objective test's card: what the test is and when, with Attempt, View Answers and View
    /// Rank buttons that the dashboard answers (it opens the test pages).
    /// </summary>
    public partial class Test_Series_Controls : Window
    {
        public event EventHandler View_Answers;
        public event EventHandler Attempt_Now;
        public event EventHandler View_Rank;

        /// <summary>
        /// state "" means not attempted yet; is_reattempt above 0 means another attempt is allowed.
        /// </summary>
        public Test_Series_Controls(string title, string state, long is_reattempt, string result_date, long start_date, long end_date, ImageSource image)
        {
            InitializeComponent();
            bool attempted = !string.IsNullOrEmpty(state);
            Card.Show(title, attempted ? "Attempted" : "Not Attempted", result_date, start_date, end_date, image);
            Attempt_Button.Content = !attempted ? "Attempt Now" : is_reattempt > 0 ? "Reattempt" : "Open Test";
        }

        private void Attempt_Button_Click(object sender, RoutedEventArgs e)
        {
            Attempt_Now?.Invoke(this, EventArgs.Empty);
        }

        private void View_Answers_Button_Click(object sender, RoutedEventArgs e)
        {
            View_Answers?.Invoke(this, EventArgs.Empty);
        }

        private void View_Rank_Button_Click(object sender, RoutedEventArgs e)
        {
            View_Rank?.Invoke(this, EventArgs.Empty);
        }
    }
}
