using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// A shop course box: cover, title, validity, sale price over the struck-through MRP (or
    /// "Free"), and the NEW and Purchased tags.
    /// </summary>
    public partial class Item_Box : UserControl
    {
        public Item_Box(string title, string is_purchased, double mrp, double course_sp, string image_url, string overlay_png_path, bool purchased, string validity, bool is_new)
        {
            InitializeComponent();
            Title.Text = title;
            Cover.Source = Helper.Get_Image_Source(image_url, overlay_png_path);
            Validity_Text.Text = string.IsNullOrWhiteSpace(validity) ? "" : "Validity: " + validity;
            Sale_Price.Text = mrp <= 0 ? "Free" : "\u20B9 " + course_sp;
            Mrp_Price.Text = mrp > course_sp ? "\u20B9 " + mrp : "";
            New_Tag.Visibility = is_new ? Visibility.Visible : Visibility.Collapsed;
            Purchased_Tag.Visibility = purchased || is_purchased == "1" ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
