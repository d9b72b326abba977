/*
 * Plays one audio file in its own window. The constructor sets the source and starts playback.
 * When the media opens, the seek range is set from the clip's length and a half-second timer
 * starts. The timer keeps the bar and the time text in step with playback. The Playing flag tracks
 * play and pause state for the button. The end of the clip resets the button, a failure closes the
 * window, and closing stops both the timer and the media.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace WelneNia
{
    /// <summary>
    /// Plays an audio resource from its URL with its title, thumbnail and a watermark: play and
    /// pause, a seek bar and the time played. Playback starts at once and stops when the window
    /// closes.
    /// </summary>
    public partial class Audio_Player : Window
    {
        /// <summary>
        /// The timer is started only in Audio_MediaOpened, so it does not tick before the source
        /// has opened.
        /// </summary>
        private readonly DispatcherTimer Position_Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        /// <summary>
        /// Starts as true because the constructor calls Play; a first click on the button therefore
        /// pauses.
        /// </summary>
        private bool Playing = true;

        public Audio_Player(string title, string audio_url, string watermark, string thumbnail_url)
        {
            InitializeComponent();
            Title = title;
            Audio_Title.Text = title;
            Watermark.Text = watermark;
            Thumbnail.Source = Helper.Get_Image_Source(thumbnail_url, null);
            Position_Timer.Tick += Position_Timer_Tick;
            // The URL must be absolute; a relative or malformed string makes the Uri constructor
            // throw, so the window is never shown.
            Audio.Source = new Uri(audio_url, UriKind.Absolute);
            Audio.Play();
        }

        private void Audio_MediaOpened(object sender, RoutedEventArgs e)
        {
            // A source may report no time span, for example a stream of unknown length; the bar
            // then keeps its previous Maximum.
            if (Audio.NaturalDuration.HasTimeSpan)
            {
                Seek_Bar.Maximum = Audio.NaturalDuration.TimeSpan.TotalSeconds;
            }
            Position_Timer.Start();
        }

        private void Position_Timer_Tick(object sender, EventArgs e)
        {
            // While the thumb is held, the bar shows where the user is dragging to.
            if (!Seek_Bar.IsMouseCaptureWithin)
            {
                Seek_Bar.Value = Audio.Position.TotalSeconds;
            }
            // Worked example: at 75 seconds with a Maximum of 200, the text reads "00:01:15 /
            // 00:03:20".
            Time_Text.Text = Audio.Position.ToString(@"hh\:mm\:ss") + " / " + TimeSpan.FromSeconds(Seek_Bar.Maximum).ToString(@"hh\:mm\:ss");
        }

        private void Seek_Bar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // As a preview event this runs on release even while the thumb holds mouse capture, so
            // playback jumps to where the thumb was dropped.
            Audio.Position = TimeSpan.FromSeconds(Seek_Bar.Value);
        }

        private void Play_Pause_Click(object sender, RoutedEventArgs e)
        {
            if (Playing)
            {
                Audio.Pause();
            }
            else
            {
                Audio.Play();
            }
            Playing = !Playing;
            Play_Pause.Content = Playing ? "Pause" : "Play";
        }

        private void Audio_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stop returns the position to the start, so the next Play click plays the clip again
            // from the beginning.
            Audio.Stop();
            Playing = false;
            Play_Pause.Content = "Play";
        }

        private void Audio_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MessageBox.Show("Unable to play this audio.", "Information");
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer first means no tick reads Audio after it has been closed.
            Position_Timer.Stop();
            Audio.Close();
        }
    }
}
