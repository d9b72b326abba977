using System.Windows;

namespace WelneNia
{
    /// <summary>
    /// The notice shown instead of the payment page where the app sells nothing itself (appid
    /// "308"); its OK button closes it.
    /// </summary>
    public partial class RennolixMessageBox : Window
    {
        public RennolixMessageBox()
        {
            InitializeComponent();
        }
    }
}
