using System;
using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Tells that the course was bought. "Go To My Library" raises Go_To_My_Library and closes
    /// with DialogResult true (the dashboard opens the bought course); "Continue Shopping" closes
    /// with DialogResult false (the dashboard goes back to the shop list).
    /// </summary>
    public partial class Payment_Success : Window
    {
        public event EventHandler Go_To_My_Library;

        public Payment_Success(string course_title)
        {
            InitializeComponent();
            Message_Text.Text = "Your payment for \"" + course_title + "\" went through.";
        }

        private void Go_To_My_Library_Click(object sender, RoutedEventArgs e)
        {
            Go_To_My_Library?.Invoke(this, EventArgs.Empty);
            DialogResult = true;
        }

        private void Continue_Shopping_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
