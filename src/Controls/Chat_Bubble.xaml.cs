using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// The frame the course-room bubbles share: sender, message, date, an optional quoted message
    /// and a "Reply" link. Tag holds the message's MessageDisplayerInfo. The bubbles name the
    /// events they raise (sender = the bubble) over the three below.
    /// </summary>
    public partial class Chat_Bubble : UserControl
    {
        protected event EventHandler Reply_Clicked, Message_Clicked, Quote_Clicked;

        public Chat_Bubble(string UserName, string date, string Message, bool Self_Message, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Tag = msgInfo;
            User_Name.Text = Self_Message ? "You" : UserName;
            Message_Text.Text = Message;
            Date_Text.Text = date;
            Body_Ground.Background = new SolidColorBrush(Self_Message ? Color.FromRgb(0xDC, 0xF8, 0xC6) : Color.FromRgb(0xF1, 0xF1, 0xF1));
        }

        protected void Show_Reply_Button()
        {
            Reply_Button.Visibility = Visibility.Visible;
        }

        private void Reply_Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Reply_Clicked?.Invoke(this, e);
        }

        private void Message_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Message_Clicked?.Invoke(this, e);
        }

        private void Quote_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Quote_Clicked?.Invoke(this, e);
        }
    }
}
