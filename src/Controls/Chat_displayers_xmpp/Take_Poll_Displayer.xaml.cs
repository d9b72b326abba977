/*
 * Shows a poll to answer: checking a radio button records its option number, and a one-second
 * timer rewrites the countdown from the fixed closing time. Submit is raised only once a choice
 * exists. The countdown is display only: nothing here disables the card or submits when it reaches
 * "Closed".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace WelneNia.Chat_displayers_xmpp
{
    /// <summary>
    /// Answering a poll: the question, one choice per given option and the time left. Submit (with a
    /// choice made, in Selected_Option 1-4) and Cancel are raised with the displayer as sender.
    /// </summary>
    public partial class Take_Poll_Displayer : UserControl
    {
        public event EventHandler Cancel_Click;
        public event EventHandler Submit_Click;
        public int Selected_Option;

        /// <summary>
        /// The closing time in unix seconds. The countdown is worked out again from it on each tick
        /// rather than counted down, so late or missed ticks cause no drift.
        /// </summary>
        private readonly long Exact_Time;
        private readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        /// <summary>Seconds left to answer, as now.</summary>
        public int Expire_Time
        {
            // Clamped at 0 once the closing time has passed, as Poll_Displayer does it.
            get { return Poll_Displayer.Seconds_Left(Exact_Time); }
        }

        public Take_Poll_Displayer(string title, string question, string option_1, string option_2, string option_3, string option_4, int expire_time, long exact_time)
        {
            InitializeComponent();
            Title_Text.Text = title;
            Question_Text.Text = question;
            Exact_Time = exact_time;
            string[] options = { option_1, option_2, option_3, option_4 };
            for (int i = 0; i < options.Length; i++)
            {
                // Declared inside the loop, so each Checked handler keeps its own number; checking
                // the third radio sets 3 even if the second option is blank.
                int option = i + 1;
                if (!string.IsNullOrWhiteSpace(options[i]))
                {
                    // The radio buttons share one parent panel and have no GroupName, so WPF lets
                    // only one of them stay checked.
                    var choice = new RadioButton { Content = options[i], Foreground = Brushes.White, Margin = new Thickness(0, 4, 0, 4) };
                    choice.Checked += (s, e) => Selected_Option = option;
                    Options_Panel.Children.Add(choice);
                }
            }
            // The first text uses the expire_time the caller passed, not Exact_Time, until the
            // first tick one second later.
            Time_Left_Text.Text = Poll_Displayer.Format_Time_Left(expire_time);
            Timer.Tick += (s, e) => Time_Left_Text.Text = Poll_Displayer.Format_Time_Left(Expire_Time);
            Timer.Start();
            // Stops the ticks once the card leaves the visual tree, so a discarded card no longer
            // updates its text.
            Unloaded += (s, e) => Timer.Stop();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Cancel_Click?.Invoke(this, e);
        }

        private void Submit_Button_Click(object sender, RoutedEventArgs e)
        {
            // 0 means nothing is chosen yet: the field starts at 0 and options are numbered from
            // 1.
            if (Selected_Option == 0)
            {
                MessageBox.Show("Please choose an answer first.");
                return;
            }
            Submit_Click?.Invoke(this, e);
        }
    }
}
