using System;
using System.Windows;
using System.Windows.Media;

namespace WelneNia
{
    /// <summary>
    /// A subjective test's card: what the test is and when, with Question Paper, Upload (or View
    /// Answer once an answer is in), Answer Key and Result buttons that the dashboard answers.
    /// </summary>
    public partial class Subjective_Test_Series_Controls : Window
    {
        public event EventHandler View_Answers;
        public event EventHandler Paper_click;
        public event EventHandler Upload_Answer;
        public event EventHandler Show_result;

        /// <summary>
        /// attempt "1" means the student's answer is already uploaded.
        /// </summary>
        public Subjective_Test_Series_Controls(string title, string state, long is_reattempt, string result_date, long start_date, long end_date, ImageSource image, string attempt)
        {
            InitializeComponent();
            bool uploaded = attempt == "1";
            Card.Show(title, uploaded ? "Answer Uploaded" : "Not Submitted", result_date, start_date, end_date, image);
            // The dashboard compares Content with the literal "Upload" by reference, so it is set
            // here from the same literal.
            Upload_Button.Content = uploaded ? "View Answer" : "Upload";
        }

        /// <summary>
        /// Raised with the button as sender: its label tells the dashboard to upload or to show
        /// the answer. The dashboard sets App.upload_check once an upload has gone through.
        /// </summary>
        private void Upload_Button_Click(object sender, RoutedEventArgs e)
        {
            bool uploading = (Upload_Button.Content as string) == "Upload";
            if (uploading)
            {
                App.upload_check = false;
            }
            Upload_Answer?.Invoke(Upload_Button, EventArgs.Empty);
            if (uploading && App.upload_check)
            {
                Upload_Button.Content = "View Answer";
                Card.Status_Text.Text = "Answer Uploaded";
            }
        }

        private void Paper_Button_Click(object sender, RoutedEventArgs e)
        {
            Paper_click?.Invoke(this, EventArgs.Empty);
        }

        private void View_Answers_Button_Click(object sender, RoutedEventArgs e)
        {
            View_Answers?.Invoke(this, EventArgs.Empty);
        }

        private void Result_Button_Click(object sender, RoutedEventArgs e)
        {
            Show_result?.Invoke(this, EventArgs.Empty);
        }
    }
}
