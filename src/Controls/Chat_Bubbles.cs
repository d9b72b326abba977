using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>A text message with a "Reply" link (Replyclick).</summary>
    public class Chat_message_displayer : Chat_Bubble
    {
        public event EventHandler Replyclick { add { Reply_Clicked += value; } remove { Reply_Clicked -= value; } }

        public Chat_message_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, Message, Self_Message, msgInfo)
        {
            Show_Reply_Button();
        }
    }

    /// <summary>
    /// A reply: the quoted message (its image, text and time) above the answer. A click on the
    /// quote raises Reply_Message_Click_event, "Reply" raises Reply_Click.
    /// </summary>
    public class MessageReply_UserControl : Chat_Bubble
    {
        public event EventHandler Reply_Message_Click_event { add { Quote_Clicked += value; } remove { Quote_Clicked -= value; } }
        public event EventHandler Reply_Click { add { Reply_Clicked += value; } remove { Reply_Clicked -= value; } }

        public MessageReply_UserControl(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, Message, Self_Message, msgInfo)
        {
            Quote.Visibility = Visibility.Visible;
            Quote_Text.Text = msgInfo.reply_Content;
            // reply_Time is unix milliseconds sent 5:30 behind, as message dates are.
            Quote_Time.Text = long.TryParse(msgInfo.reply_Time, out long ms) ? DateTimeOffset.FromUnixTimeMilliseconds(ms).AddHours(5).AddMinutes(30).ToString("MMM dd, yyyy, hh:mm tt") : msgInfo.reply_Time;
            if (!string.IsNullOrEmpty(msgInfo.reply_Image))
            {
                Quote_Image.Source = Helper.Get_Image_Source(msgInfo.reply_Image, null);
                Quote_Image.Visibility = Visibility.Visible;
            }
            Show_Reply_Button();
        }
    }

    /// <summary>A PDF (Message = its URL) shown by file name; a click raises openpdffile.</summary>
    public class Chat_pdf_displayer : Chat_Bubble
    {
        public event EventHandler openpdffile { add { Message_Clicked += value; } remove { Message_Clicked -= value; } }

        public Chat_pdf_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, "\U0001F4C4 " + Message?.Split('/').Last(), Self_Message, msgInfo)
        {
            Message_Text.Cursor = Cursors.Hand;
        }
    }

    /// <summary>An image (Message = its URL) with a "Reply" link (image_rply).</summary>
    public class Chat_image_displayer : Chat_Bubble
    {
        public event EventHandler image_rply { add { Reply_Clicked += value; } remove { Reply_Clicked -= value; } }

        public Chat_image_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, Message, Self_Message, msgInfo)
        {
            Message_Text.Visibility = Visibility.Collapsed;
            Picture.Source = Helper.Get_Image_Source(Message, null);
            Picture.Visibility = Visibility.Visible;
            Show_Reply_Button();
        }
    }
}
