using System;
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// A My Library course box: cover, title, purchase and expiry dates (unix seconds), an
    /// extend-validity button for paid courses that have prices, and a remove button. Both
    /// buttons raise their event with this box as sender.
    /// </summary>
    public partial class My_Course_Item_Box : UserControl
    {
        public event EventHandler Extend_Validity_Click;
        public event EventHandler Remove_This_Course_From_Library;

        /// <summary>
        /// Validity is true for a free course: it has no expiry to extend.
        /// </summary>
        public My_Course_Item_Box(string title, long purchase_date, long expiry_date, string image_url, string overlay_png_path, bool has_prices, bool Is_Batch_Course, bool Validity)
        {
            InitializeComponent();
            Title.Text = title;
            Cover.Source = Helper.Get_Image_Source(image_url, overlay_png_path);
            Purchase_Text.Text = purchase_date > 0 ? "Purchased: " + Date_Text(purchase_date) : "";
            Expiry_Text.Text = Validity || expiry_date <= 0 ? "" : "Expires: " + Date_Text(expiry_date);
            Extend_Button.Visibility = has_prices && !Validity && !Is_Batch_Course ? Visibility.Visible : Visibility.Collapsed;
        }

        private static string Date_Text(long unix_seconds)
        {
            // The platform's +5:30 clock, as the Dashboard shows its dates.
            return DateTimeOffset.FromUnixTimeSeconds(unix_seconds).AddHours(5).AddMinutes(30).ToString("dd MMM yyyy");
        }

        private void Extend_Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Extend_Validity_Click?.Invoke(this, e);
        }

        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Remove_This_Course_From_Library?.Invoke(this, e);
        }
    }
}
