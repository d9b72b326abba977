using System.Windows.Controls;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// One entry of the video's index: its time ("H:MM:SS") and what happens there. The view seeks on
    /// a click (MouseDown).
    /// </summary>
    public partial class Index_Displayer : UserControl
    {
        public Index_Displayer(string time, string info)
        {
            InitializeComponent();
            Time_Text.Text = time;
            Info_Text.Text = info;
        }
    }
}
