using System;
using System.Windows;
using System.Windows.Controls;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// One item of the course page: picture, title and a detail line. Tag is the item itself
    /// (Shop_Course_Content, FileResult, FolderResult or Course_Data). Videos with limited watch
    /// time also show the watched and remaining time, which the Dashboard rewrites after playing.
    /// </summary>
    public partial class Shop_Resource_Viewer : UserControl
    {
        public Shop_Resource_Viewer(object item, string title, string detail, string image_url)
        {
            InitializeComponent();
            Tag = item;
            Title_Text.Text = title;
            Detail_Text.Text = detail;
            // Without a picture the placeholder drawn in the XAML stays.
            Resource_Image.Source = Helper.Get_Image_Source(image_url, null) ?? Resource_Image.Source;
        }

        public Shop_Resource_Viewer(Content_Item item) : this(item, item.title, Type_Name(item.file_type), item.thumbnail_url)
        {
            // Watched time is the length less the remaining seconds, as the player counts it.
            if (item.extra_params?.is_limited == "1" && double.TryParse(item.video_length, out double length) && double.TryParse(item.remaining_time, out double remaining))
            {
                tot_Vtime.Text = Time_Text(length - remaining);
                rem_time.Text = Time_Text(remaining);
                Time_Row.Visibility = Visibility.Visible;
            }
        }

        private static string Type_Name(string file_type)
        {
            switch (file_type)
            {
                case "1": return "PDF";
                case "3": case "10": return "Video";
                case "6": return "Image";
                case "7": return "Concept";
                case "8": case "11": return "Link";
                case "13": return "Audio";
                case "t": case "st": return "Test";
                default: return "";
            }
        }

        private static string Time_Text(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return (int)time.TotalHours + time.ToString(@"\:mm\:ss");
        }
    }
}
