using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// Shows the platform's payment page. When the page signals "payment_success" (see
    /// Web_Page_Host) the window closes with Need_Reset_Data true, and the dashboard finishes the
    /// purchase; the client marks nothing purchased by itself.
    /// </summary>
    public partial class Payment_Window : Window
    {
        public const string Payment_Success_Signal = "payment_success";

        public bool Need_Reset_Data { get; private set; }

        public Payment_Window(string url)
        {
            InitializeComponent();
            Web_Page_Host.Open(this, Web_View, url, Page_Signal);
        }

        private bool Page_Signal(string signal)
        {
            if (signal == Payment_Success_Signal)
            {
                Need_Reset_Data = true;
            }
            return Need_Reset_Data;
        }
    }
}
