using System;
using System.Windows;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room reply: the quoted message (its image, text and time) above the answer. A click
    /// on the quote raises Reply_Message_Click_event, "Reply" raises Reply_Click (sender = the bubble).
    /// </summary>
    public partial class MessageReply_UserControl : Chat_Bubble
    {
        public event EventHandler Reply_Message_Click_event;
        public event EventHandler Reply_Click;

        public MessageReply_UserControl(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Message_Text.Text = Message;
            Quote_Text.Text = msgInfo.reply_Content;
            // reply_Time is unix milliseconds sent 5:30 behind, as the message dates are.
            Quote_Time.Text = long.TryParse(msgInfo.reply_Time, out long ms) ? DateTimeOffset.FromUnixTimeMilliseconds(ms).AddHours(5).AddMinutes(30).ToString("MMM dd, yyyy, hh:mm tt") : msgInfo.reply_Time;
            if (!string.IsNullOrEmpty(msgInfo.reply_Image))
            {
                Quote_Image.Source = Helper.Get_Image_Source(msgInfo.reply_Image, null);
                Quote_Image.Visibility = Visibility.Visible;
            }
        }

        private void Quote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Reply_Message_Click_event?.Invoke(this, e);
        }

        private void Reply_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Reply_Click?.Invoke(this, e);
        }
    }
}
