using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room link bubble. It is a WebViewDisplayer because the room's click handler reads its
    /// sender as one (Message.Text, msgInfo.Name).
    /// </summary>
    public class Chats_weblink_displayer : WebViewDisplayer
    {
        public Chats_weblink_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, Message, Self_Message, Name, pin, UserID, msgInfo)
        {
        }
    }
}
