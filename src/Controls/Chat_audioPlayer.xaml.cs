using System;
using System.Windows;
using System.Windows.Media;
using WelneNia.Models;

namespace WelneNia.Controls
{
    /// <summary>
    /// A chat bubble for an audio message: the play/pause button plays the audio at the message's URL.
    /// </summary>
    public partial class Chat_audioPlayer : Chat_Bubble
    {
        private readonly MediaPlayer Player = new MediaPlayer();
        private readonly string Audio_Url;
        private bool Playing;

        public Chat_audioPlayer(string UserName, string date, string Message, bool Self_Message, string Name, string pin, string UserID, MessageDisplayerInfo msgInfo)
        {
            InitializeComponent();
            Set_Up(UserName, date, Self_Message, msgInfo);
            Audio_Url = Message;
            Player.MediaEnded += (s, e) =>
            {
                Player.Stop();
                Show_Playing(false);
            };
            // The player is not part of the page: it stops when the bubble leaves the screen
            // (its chat or window closed), or the audio would play on.
            Unloaded += (s, e) =>
            {
                Player.Stop();
                Show_Playing(false);
            };
        }

        private void Play_Button_Click(object sender, RoutedEventArgs e)
        {
            if (Playing)
            {
                Player.Pause();
            }
            else if (Uri.TryCreate(Audio_Url, UriKind.Absolute, out Uri url))
            {
                if (Player.Source == null)
                {
                    Player.Open(url);
                }
                Player.Play();
            }
            else
            {
                return;
            }
            Show_Playing(!Playing);
        }

        private void Show_Playing(bool playing)
        {
            Playing = playing;
            Play_Button.Content = playing ? "❚❚" : "▶";
        }
    }
}
