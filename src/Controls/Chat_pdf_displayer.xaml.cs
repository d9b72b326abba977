using System;
using System.Linq;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A course-room PDF (Message = its URL), shown by file name; a click raises openpdffile
    /// (sender = the bubble).
    /// </summary>
    public partial class Chat_pdf_displayer : Chat_Bubble
    {
        public event EventHandler openpdffile;

        public Chat_pdf_displayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            File_Name.Text = "\U0001F4C4 " + Message?.Split('/').Last();
        }

        private void File_Name_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            openpdffile?.Invoke(this, e);
        }
    }
}
