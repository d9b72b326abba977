using System;
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// A web page shown inside the Dashboard's main area. Tag is the title (the page heading the
    /// back navigation restores); a link that is not an absolute address shows a message instead.
    /// </summary>
    public partial class Web_Link_Viewer_Control : UserControl
    {
        public Web_Link_Viewer_Control(string title, string url)
        {
            InitializeComponent();
            Tag = title;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri address))
            {
                Display_Area.CreationProperties = App.Web_View_Properties;
                Display_Area.Source = address;
            }
            else
            {
                Display_Area.Visibility = Visibility.Collapsed;
                Message_Text.Text = title + " is not available.";
                Message_Text.Visibility = Visibility.Visible;
            }
        }
    }
}
