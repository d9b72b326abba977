using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// A chat bubble for a text message; Msgkey (the message's key) matches it with its copy in the
    /// Pinned tab.
    /// </summary>
    public partial class Message_Displayer : Chat_Bubble
    {
        public string Msgkey;

        public Message_Displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Message_Text.Text = Message;
            Msgkey = Name;
        }
    }
}
