/*
 * Builds a text bubble on Chat_Bubble. Set_Up wraps the XAML content first, then the text is
 * written into the body. Clicking Reply hands the bubble to the room's listener.
 */
using System;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room text message; "Reply" raises Replyclick (sender = the bubble).
    /// </summary>
    public partial class Chat_message_displayer : Chat_Bubble
    {
        public event EventHandler Replyclick;

        public Chat_message_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Message_Text.Text = Message;
        }

        /// <summary>
        /// The bubble is the sender, so the handler can read its msgInfo to know which message is
        /// quoted.
        /// </summary>
        private void Reply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Replyclick?.Invoke(this, e);
        }
    }
}
