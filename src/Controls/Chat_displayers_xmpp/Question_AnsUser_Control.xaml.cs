using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelneNia.Models;

namespace WelneNia.Chat_displayers_xmpp
{
    /// <summary>
    /// One doubt of the Q&amp;A session with its upvotes. While the session takes votes ("publishDoubt") and
    /// the user has not submitted yet, a click marks or unmarks the doubt: its key is added to or taken
    /// from App.Position_list, which the Submit button sends.
    /// </summary>
    public partial class Question_AnsUser_Control : UserControl
    {
        private readonly Datum1 Doubt;
        private readonly string State;
        private int Upvotes;

        public Question_AnsUser_Control(string image, string upvotes, Datum1 data, string state)
        {
            InitializeComponent();
            Doubt = data;
            State = state;
            int.TryParse(upvotes, out Upvotes);
            User_Image.Source = Helper.Get_Image_Source(image, null);
            Name_Text.Text = data.name;
            Question_Text.Text = data.question;
            Upvotes_Text.Text = Upvotes.ToString();
        }

        private void Vote_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (State != "publishDoubt" || App.Attempted_Upvotes_Count || App.Unpvotes_Attempted)
            {
                return;
            }
            bool voting = unlike.Visibility == Visibility.Visible;
            if (voting)
            {
                App.Position_list.Add(new Position_Data { Position = Doubt.key });
            }
            else
            {
                App.Position_list.RemoveAll(p => p.Position == Doubt.key);
            }
            Upvotes += voting ? 1 : -1;
            Upvotes_Text.Text = Upvotes.ToString();
            like.Visibility = voting ? Visibility.Visible : Visibility.Hidden;
            unlike.Visibility = voting ? Visibility.Hidden : Visibility.Visible;
        }
    }
}
