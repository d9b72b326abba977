using WelneNia.Chat_displayers;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room PDF bubble: the player chat's DocumentDisplayer (file name; a click raises
    /// openpdffile with the bubble as sender), under the name the room uses.
    /// </summary>
    public class Chat_pdf_displayer : DocumentDisplayer
    {
        public Chat_pdf_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
            : base(UserName, date, Message, Self_Message, Name, pin, UserID, msgInfo)
        {
        }
    }
}
