using System;
using System.ComponentModel;
using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Shows a test page of the platform (attempt, result, rank, create test, course transfer).
    /// When the page signals "test_submitted" (see Web_Page_Host), Refresh_Needed turns true and
    /// test_Refresh is raised so the dashboard reloads. In attempt mode, closing before that asks
    /// first.
    /// </summary>
    public partial class Create_Test_Window : Window
    {
        public const string Test_Submitted_Signal = "test_submitted";

        public event EventHandler test_Refresh;
        public bool Refresh_Needed { get; private set; }

        private readonly bool Attempt_Mode;

        public Create_Test_Window(string url) : this(url, false)
        {
        }

        public Create_Test_Window(string url, bool attempt_mode)
        {
            InitializeComponent();
            Attempt_Mode = attempt_mode;
            Web_Page_Host.Open(this, Web_View, url, Page_Signal);
        }

        private bool Page_Signal(string signal)
        {
            if (signal == Test_Submitted_Signal)
            {
                Refresh_Needed = true;
                test_Refresh?.Invoke(this, EventArgs.Empty);
            }
            return false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (Attempt_Mode && !Refresh_Needed && MessageBox.Show("The test is not submitted yet. Leave it?", "Test", MessageBoxButton.YesNo) != WelneNia.DialogResult.Yes)
            {
                e.Cancel = true;
            }
        }
    }
}
