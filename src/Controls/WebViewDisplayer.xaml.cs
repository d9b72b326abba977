using System;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A chat bubble for a link: clicking the URL raises openWebViewURL (sender = the bubble) for the
    /// view to open it.
    /// </summary>
    public partial class WebViewDisplayer : Chat_Bubble
    {
        public event EventHandler openWebViewURL;

        public WebViewDisplayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            this.Message.Text = Message;
        }

        private void Message_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            openWebViewURL?.Invoke(this, e);
        }
    }
}
