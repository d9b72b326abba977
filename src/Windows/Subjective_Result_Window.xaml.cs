/*
 * Shows a subjective test's name and marks. Its two buttons only raise events with the window as
 * sender, so the subscriber decides what opens.
 */
using System;
using System.Windows;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// A subjective test's marks, with buttons for the checked copy and the discussion video; the
    /// dashboard opens them.
    /// </summary>
    public partial class Subjective_Result_Window : Window
    {
        public event EventHandler Discussion_Video_event;
        public event EventHandler Checked_Copy_event;

        public Subjective_Result_Window(Subjective_test_Model result)
        {
            InitializeComponent();
            Test_Name.Text = result.test_series_name;
            // With marks "45" and total_marks "100" this reads "Marks: 45 / 100". Empty marks show
            // "-", and empty total_marks drop the " / " part, giving e.g. "Marks: 45".
            Marks_Text.Text = "Marks: " + (string.IsNullOrEmpty(result.marks) ? "-" : result.marks) + (string.IsNullOrEmpty(result.total_marks) ? "" : " / " + result.total_marks);
        }

        private void Checked_Copy_Button_Click(object sender, RoutedEventArgs e)
        {
            Checked_Copy_event?.Invoke(this, EventArgs.Empty);
        }

        private void Discussion_Video_Button_Click(object sender, RoutedEventArgs e)
        {
            Discussion_Video_event?.Invoke(this, EventArgs.Empty);
        }
    }
}
