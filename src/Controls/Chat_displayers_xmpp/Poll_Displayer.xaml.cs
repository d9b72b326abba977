using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WelneNia.Chat_displayers_xmpp
{
    /// <summary>
    /// A poll card in the Poll tab with the time left until it closes. Take Poll while it is open and
    /// unanswered; Result once answered or closed (unless results are hidden); Leaderboard once closed,
    /// when the poll has a correct answer. Events carry the card as sender, except LeaderBoardClick,
    /// whose sender is the text "{poll key}_{video id}". Poll_Time_Expired is raised when it closes.
    /// </summary>
    public partial class Poll_Displayer : UserControl
    {
        public event EventHandler Take_Poll_Click;
        public event EventHandler Poll_Time_Expired;
        public event EventHandler Show_Result_Click;
        public event EventHandler LeaderBoardClick;

        /// <summary>Seconds left to answer.</summary>
        public int Expire_Time { get; private set; }
        /// <summary>When the poll closes, in unix seconds.</summary>
        public long Exact_Time { get; }

        private readonly bool Attempted, Disable_Result, No_Correct_Answer;
        private readonly string Leaderboard_Key;
        private readonly DispatcherTimer Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public Poll_Displayer(int index, long valid_till, bool attempted, bool disable_result, bool no_correct_answer, string firebase_key, string video_id)
        {
            InitializeComponent();
            Title_Text.Text = "Poll " + index;
            Exact_Time = valid_till;
            Attempted = attempted;
            Disable_Result = disable_result;
            No_Correct_Answer = no_correct_answer;
            Leaderboard_Key = firebase_key + "_" + video_id;
            Show_State();
            Take_Button.Click += (s, e) => Take_Poll_Click?.Invoke(this, e);
            Result_Button.Click += (s, e) => Show_Result_Click?.Invoke(this, e);
            Leaderboard_Button.Click += (s, e) => LeaderBoardClick?.Invoke(Leaderboard_Key, e);
            Timer.Tick += Timer_Tick;
            if (Expire_Time > 0)
            {
                Timer.Start();
            }
        }

        internal static int Seconds_Left(long valid_till)
        {
            return (int)Math.Max(0, valid_till - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        internal static string Format_Time_Left(int seconds)
        {
            return seconds > 0 ? $"{seconds / 60}:{seconds % 60:00} left" : "Closed";
        }

        private void Show_State()
        {
            Expire_Time = Seconds_Left(Exact_Time);
            bool open = Expire_Time > 0;
            Time_Left_Text.Text = Format_Time_Left(Expire_Time);
            Take_Button.Visibility = open && !Attempted ? Visibility.Visible : Visibility.Collapsed;
            Result_Button.Visibility = !Disable_Result && (Attempted || !open) ? Visibility.Visible : Visibility.Collapsed;
            Leaderboard_Button.Visibility = !open && !No_Correct_Answer ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The poll list is rebuilt with new cards: a card taken out stops counting.
            if (Parent == null)
            {
                Timer.Stop();
                return;
            }
            Show_State();
            if (Expire_Time == 0)
            {
                Timer.Stop();
                Poll_Time_Expired?.Invoke(this, e);
            }
        }
    }
}
