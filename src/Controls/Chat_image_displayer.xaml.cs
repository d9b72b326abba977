/*
 * Builds an image bubble on Chat_Bubble. Set_Up must run after InitializeComponent, because it
 * moves the XAML content into the bubble. The picture is then loaded from the message URL with no
 * cached copy.
 */
using System;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room image (Message = its URL); "Reply" raises image_rply (sender = the bubble).
    /// </summary>
    public partial class Chat_image_displayer : Chat_Bubble
    {
        public event EventHandler image_rply;

        public Chat_image_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Picture.Source = Helper.Get_Image_Source(Message, null);
        }

        /// <summary>
        /// The listener gets the whole bubble, so it can read msgInfo to find the message being
        /// answered.
        /// </summary>
        private void Reply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            image_rply?.Invoke(this, e);
        }
    }
}
