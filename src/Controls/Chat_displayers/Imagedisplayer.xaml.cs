using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// A chat bubble for an image message: shows the picture at the message's URL.
    /// </summary>
    public partial class Imagedisplayer : Chat_Bubble
    {
        public Imagedisplayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Picture.Source = Helper.Get_Image_Source(Message, null);
        }
    }
}
