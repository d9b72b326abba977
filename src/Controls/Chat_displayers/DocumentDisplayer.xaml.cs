using System;
using System.Windows.Input;
using WelneNia.Controls;
using WelneNia.Models;

namespace WelneNia.Chat_displayers
{
    /// <summary>
    /// A chat bubble for a PDF: shows the file's name; a click raises openpdffile (sender = the bubble)
    /// with the file's address in pdfurl.
    /// </summary>
    public partial class DocumentDisplayer : Chat_Bubble
    {
        public string pdfurl;
        public event EventHandler openpdffile;

        public DocumentDisplayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            pdfurl = Message;
            File_Name.Text = "📄 " + System.IO.Path.GetFileName(Message);
        }

        private void File_Name_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            openpdffile?.Invoke(this, e);
        }
    }
}
