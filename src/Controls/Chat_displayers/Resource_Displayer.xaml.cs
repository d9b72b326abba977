using System.Windows.Controls;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// One PDF resource of the video: thumbnail (the cached copy when there is one) and title. The view
    /// opens the PDF on a click (MouseDown).
    /// </summary>
    public partial class Resource_Displayer : UserControl
    {
        public Resource_Displayer(string title, string thumbnail_url, string cache_png_path)
        {
            InitializeComponent();
            Title_Text.Text = title;
            Thumbnail.Source = Helper.Get_Image_Source(thumbnail_url, cache_png_path);
        }
    }
}
