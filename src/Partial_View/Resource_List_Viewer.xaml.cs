using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia.Partial_View
{
    /// <summary>
    /// A card list of live tests, live classes or coupons. A click stores the item in
    /// Resource_Data and its card in Current_Resource, then raises Resource_Click with this viewer
    /// as sender; scrolling to the end raises Load_More_Data.
    /// </summary>
    public partial class Resource_List_Viewer : UserControl
    {
        public event EventHandler Resource_Click;
        public event EventHandler Load_More_Data;

        public object Resource_Data { get; set; }
        public object Current_Resource { get; set; }

        public Resource_List_Viewer(List<Test_Series_Data> tests, bool is_live)
        {
            Show_Cards(tests, test => new Live_Test_Resource_Viewer(test.test_series_name ?? test.title, "Starts: " + Date_Text(test.start_date), "Ends: " + Date_Text(test.end_date), is_live ? "LIVE" : null));
        }

        /// <summary>live_status "0" not started, "1" live, "2" ended.</summary>
        public Resource_List_Viewer(List<Live_Video_Data_New> videos)
        {
            Show_Cards(videos, video => new Live_Test_Resource_Viewer(video.title, "Starts: " + Date_Text(video.start_date), video.live_status == "1" ? "Live now" : video.live_status == "2" ? "Ended" : "Upcoming", video.live_status == "1" ? "LIVE" : null));
        }

        /// <summary>coupon_type: 0 available, 1 redeemed, 2 expired.</summary>
        public Resource_List_Viewer(List<Coupon_Data> coupons, int coupon_type)
        {
            Show_Cards(coupons, coupon => new Live_Test_Resource_Viewer(coupon.title, "Code: " + coupon.coupon_code + (string.IsNullOrEmpty(coupon.discount) ? "" : "   Discount: " + coupon.discount), (coupon_type == 2 ? "Expired: " : "Valid till: ") + Date_Text(coupon.expiry_date), coupon_type == 1 ? "REDEEMED" : coupon_type == 2 ? "EXPIRED" : null));
        }

        /// <summary>True when a downward scroll reaches the end of the content.</summary>
        internal static bool Reached_End(ScrollChangedEventArgs e)
        {
            return e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 1;
        }

        private void Show_Cards<T>(List<T> items, Func<T, Live_Test_Resource_Viewer> card_of)
        {
            InitializeComponent();
            items = items ?? new List<T>();
            foreach (T item in items)
            {
                Live_Test_Resource_Viewer card = card_of(item);
                card.Tag = item;
                card.MouseLeftButtonUp += Card_Click;
                Item_Holder.Children.Add(card);
            }
            No_Data_Text.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Unix seconds on the platform's +5:30 clock, as the Dashboard's messages give them; any
        /// other text is shown as it is.
        /// </summary>
        private static string Date_Text(string unix_seconds)
        {
            return long.TryParse(unix_seconds, out long seconds) ? DateTimeOffset.FromUnixTimeSeconds(seconds).AddHours(5).AddMinutes(30).ToString("dd MMM yyyy hh:mm tt") : unix_seconds;
        }

        private void Card_Click(object sender, MouseButtonEventArgs e)
        {
            Current_Resource = sender;
            Resource_Data = (sender as FrameworkElement).Tag;
            Resource_Click?.Invoke(this, e);
        }

        private void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Reached_End(e))
            {
                Load_More_Data?.Invoke(this, e);
            }
        }
    }
}
