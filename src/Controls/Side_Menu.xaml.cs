/*
 * Turns each menu entry's click into one of twelve public events. Every entry goes through Raise,
 * which first closes the context menu hosting the control and then invokes the event with this
 * menu as sender and empty arguments. Is_Registered keeps a flag that becomes true on its first
 * call and is never reset in this class, so a caller can subscribe its handlers only once.
 * Poupon_Option_Visibility is the only visibility switch in this class.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Controls
{
    /// <summary>
    /// The side menu shown in the side context menu: one entry per page, each raising its own
    /// event (sender = this menu) after closing the menu. The Dashboard shows or hides the
    /// optional entries (purchase history, course transfer, coupons, book store, downloads).
    /// </summary>
    public partial class Side_Menu : UserControl
    {
        public event EventHandler Sign_Out_Click;
        public event EventHandler Purchase_History_Click;
        public event EventHandler Privacy_Click_Click;
        public event EventHandler Terms_and_Conditions_Click;
        public event EventHandler Contact_Us_Click;
        public event EventHandler Offline_Batch_Click;
        public event EventHandler FAQ_Click;
        public event EventHandler Course_Transfer_Click;
        public event EventHandler Clear_Cache_Data_Clicked;
        public event EventHandler Coupon_Management_Clicked;
        public event EventHandler Book_Store_Click;
        public event EventHandler Download_Videos;

        /// <summary>
        /// Set by the first Is_Registered call and never cleared in this class, unlike
        /// Shop_Filters, which has Unregister.
        /// </summary>
        private bool registered;

        public Side_Menu()
        {
            InitializeComponent();
        }

        /// <summary>False on the first call after creation, true afterwards.</summary>
        public bool Is_Registered()
        {
            bool was_registered = registered;
            registered = true;
            return was_registered;
        }

        /// <summary>
        /// Collapsed rather than Hidden, so a hidden coupon entry leaves no gap in the menu.
        /// </summary>
        public void Poupon_Option_Visibility(bool coupon_available)
        {
            Grid_Coupon.Visibility = coupon_available ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The menu closes even when no handler is subscribed; a null handler only skips the
        /// invoke. TemplatedParent is a ContextMenu only when the control is shown through a menu's
        /// template; otherwise nothing is closed.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (TemplatedParent is ContextMenu menu)
            {
                menu.IsOpen = false;
            }
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each entry raises exactly one event. The routed arguments are dropped, so handlers
        /// cannot tell which element was clicked, only that the sender is this menu.
        /// </summary>
        private void Sign_Out_Entry_Click(object sender, RoutedEventArgs e) => Raise(Sign_Out_Click);
        private void Purchase_History_Entry_Click(object sender, RoutedEventArgs e) => Raise(Purchase_History_Click);
        private void Privacy_Entry_Click(object sender, RoutedEventArgs e) => Raise(Privacy_Click_Click);
        private void Terms_Entry_Click(object sender, RoutedEventArgs e) => Raise(Terms_and_Conditions_Click);
        private void Contact_Us_Entry_Click(object sender, RoutedEventArgs e) => Raise(Contact_Us_Click);
        private void Offline_Batch_Entry_Click(object sender, RoutedEventArgs e) => Raise(Offline_Batch_Click);
        private void FAQ_Entry_Click(object sender, RoutedEventArgs e) => Raise(FAQ_Click);
        private void Course_Transfer_Entry_Click(object sender, RoutedEventArgs e) => Raise(Course_Transfer_Click);
        private void Clear_Cache_Entry_Click(object sender, RoutedEventArgs e) => Raise(Clear_Cache_Data_Clicked);
        private void Coupon_Entry_Click(object sender, RoutedEventArgs e) => Raise(Coupon_Management_Clicked);
        private void Book_Store_Entry_Click(object sender, RoutedEventArgs e) => Raise(Book_Store_Click);
        private void Download_Entry_Click(object sender, RoutedEventArgs e) => Raise(Download_Videos);
    }
}
