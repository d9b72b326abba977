using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// A card of Resource_List_Viewer (live test, live class or coupon): picture, an optional
    /// badge, a title and two detail lines. Tag is the item.
    /// </summary>
    public partial class Live_Test_Resource_Viewer : UserControl
    {
        public Live_Test_Resource_Viewer(string title, string line_1, string line_2, string badge)
        {
            InitializeComponent();
            Title_Text.Text = title;
            Line_1_Text.Text = line_1;
            Line_2_Text.Text = line_2;
            Badge_Text.Text = badge;
            Badge_Text.Visibility = string.IsNullOrEmpty(badge) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
