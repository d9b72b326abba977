/*
 * Runs the panel beside a video: chat, polls, resources, index, bookmarks, pinned messages, Q&A
 * upvotes and emoji reactions. On load it fetches the video's session data, then for live chat
 * either connects an MQTT client or opens Firebase streams, chosen by livechatdata.is_firebase.
 * Messages and polls arriving on stream or broker threads are queued in Message_List and Poll_List
 * under Live_LOCK and Poll_LOCK, and one DispatcherTimer per list waits for a quiet tick before
 * redrawing on the UI thread. Tab buttons share Reset_Top_Level_Buttons, and public events hand
 * seeks, PDF and link opens and the end of the session to the host.
 */
using Emoji.Wpf;
using Firebase.Database;
using Firebase.Database.Query;
using LibVLCSharp.Shared;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using WelneNia.Chat_displayers;
using WelneNia.Chat_displayers_xmpp;
using WelneNia.Models;
using WelneNia.Models.LeaderBoardModals;
using WelneNia.Models.websocket_Poll_Model;

namespace WelneNia.Controls
{
    public partial class Chat_Control : UserControl
    {
        /// <summary>
        /// Firebase client, created in UserControl_Loaded for Firebase live chat and for VOD chat.
        /// Every Firebase path here starts at Client1.Child(Chat_MasterNode).Child(Chat_Node). It
        /// stays null in MQTT mode and for recorded video.
        /// </summary>
        private FirebaseClient? Client1;
        /// <summary>
        /// Created in UserControl_Loaded only when livechatdata.is_firebase is "0". SendMessage and
        /// Button_Click_1 publish through it in that mode, and its publish event feeds
        /// MqttClient_MqttMsgPublishReceived.
        /// </summary>
        private MqttClient? mqttClient;
        /// <summary>
        /// Stream handles are kept so that Load_Subscribe_Chat can end each previous listener
        /// before opening its replacement, and so that Dispose_Objects can end all of them.
        /// </summary>
        private IDisposable? Subscribe_Live1;
        private IDisposable? Subscribe_Live2;
        private IDisposable? chatModeSubscription;
        private IDisposable? chatRoomStatus;
        private IDisposable? IsPollAdded_Listner;
        private IDisposable? chatindividualstatus;

        /// <summary>
        /// Mirrors the compose row. Each lock that sets Compose_Area_Grid_Row to height 0 sets this
        /// to true, and each unlock that sets it to 40 sets it to false. Chat_Btn_MouseDown reads
        /// it to decide whether reopening the chat tab may show the compose row again.
        /// </summary>
        public bool Is_Locked = false;
        /// <summary>
        /// Set together with emojicolumn's width and the reaction button's visibility by the emoji
        /// lock and unlock paths.
        /// </summary>
        public bool emoji_Is_Locked = false;
        public bool Is_Live_Video = false;
        /// <summary>
        /// Names the badge that Notification_Timer_Tick blinks: "Chat", "Poll" or "Upvotes". The
        /// last Increase_*_Unread_Count call decides which one, so only one badge blinks at a time.
        /// </summary>
        public string NotificationType = "";
        public event EventHandler Focus_On_Main_Window;
        public string broker = "chat.broker.example";
        public int port = 1883;
        /// <summary>
        /// Copied from App.clientdetails when the control is built. A later change there is not
        /// seen by this control.
        /// </summary>
        private string BasePath = App.clientdetails.firebaseurl;
        private string API_KEY = App.clientdetails.Firebasekey;

        /// <summary>
        /// Messages waiting to be drawn. Stream and broker threads fill it, and
        /// LiveMessageSettingTimer_Tick sorts and draws it on the UI thread, all under Live_LOCK.
        /// Entries stay after they are drawn, so Already_Added_Messages is what stops a repeat
        /// drawing.
        /// </summary>
        private List<MessageDisplayerInfo> Message_List = new List<MessageDisplayerInfo>();
        /// <summary>
        /// Name keys of every message already placed in Chat_Holder. Each redraw goes over the
        /// newest 50 entries of Message_List again and skips any whose Name is listed here.
        /// </summary>
        private List<string> Already_Added_Messages = new List<string>();
        private BackgroundWorker Message_Sending_Worker = new BackgroundWorker();
        private BackgroundWorker Poll_Answering_worker = new BackgroundWorker();
        private DispatcherTimer Poll_Hiding_Timer = new DispatcherTimer();
        private DispatcherTimer Notification_Timer = new DispatcherTimer();
        private Bottom bottom;
        /// <summary>
        /// Root of every Firebase path used here. Chat_Node, set by the constructor, selects the
        /// room beneath it.
        /// </summary>
        public string Chat_MasterNode = App.clientdetails.appid + "/chat_master";
        /// <summary>
        /// Counter pairs that delay a redraw. An arrival raises Jerry while it leads Tom by less
        /// than 2. Each timer tick raises Tom while Jerry leads, and the first tick that finds them
        /// equal stops the timer and redraws. Chat example with 0.1 s ticks: Tom 0, Jerry 0, a
        /// message sets Jerry to 1; tick one sets Tom to 1; tick two finds 1 = 1 and draws about
        /// 0.2 s after the message.
        /// </summary>
        private int LiveTimerTom = 0, LiveTimerJerry = 0, PollTimerTom = 0, PollTimerJerry = 0;

        private DispatcherTimer messageDelayTimer;
        private int Video_Id = 0;

        /// <summary>
        /// Live_LOCK guards Message_List and Poll_LOCK guards Poll_List. Stream and broker
        /// callbacks write these lists off the UI thread while the timers read them on it.
        /// </summary>
        private object Live_LOCK = new object(), Poll_LOCK = new object();

        /// <summary>
        /// Keys found under the message node when Load_Subscribe_Chat last ran. Set_Message and
        /// Set_Poll_Messages skip poll messages whose key is listed here, so only polls announced
        /// after subscribing trigger a poll fetch.
        /// </summary>
        private List<Firebase.Database.FirebaseObject<bool>> Pre_Message_List = new List<Firebase.Database.FirebaseObject<bool>>();

        private DispatcherTimer LiveMessageSettingTimer = new DispatcherTimer();
        private DispatcherTimer PollSettingTimer = new DispatcherTimer();

        /// <summary>
        /// Static, and created only in the MQTT branch of UserControl_Loaded. SendPollUpdateAsync,
        /// SendQuestionUpdateAsync and SendUpvotesUpdateAsync all post through it, so they depend
        /// on that branch having run.
        /// </summary>
        private static HttpClient httpClient;
        private DispatcherTimer _timer;
        /// <summary>
        /// Reaction cooldown in milliseconds. StartTimer loads it into _remainingTime, and
        /// _timer_Tick lowers that by 1000 on each 1 s tick.
        /// </summary>
        private const int TimerDuration = 30000;
        private bool _isTimerRunning;
        private int _remainingTime;
        /// <summary>
        /// Comma-separated user ids taken from the video data. setMessageForEMQX shows broker
        /// messages from these senders even when the room is private.
        /// </summary>
        public string p_chat_user;
        /// <summary>
        /// Chooses the message node in Load_Subscribe_Chat and Message_PinClick, and widens which
        /// broker messages setMessageForEMQX shows. It is set first from the video data, then by
        /// the roomStatus stream or by public_chat and private_chat broker messages.
        /// </summary>
        private bool public_chat;
        private Poll_Displayer Current_Poll_Displayer;
        public bool Is_Typing;
        /// <summary>
        /// Send cooldown state shared by Send_Message, Message_Composer_PreviewKeyDown and
        /// MessageDelayTimer_Tick. Apps outside the cooldown rule never set it, so it stays 0, and
        /// that is what lets Send_Message send at once for them.
        /// </summary>
        private int timeRemaining;
        private bool new_message;
        /// <summary>
        /// These public fields are read by Add_Bookmark_Btn_MouseDown after it raises
        /// Add_Bookmark_Click. Bookmark_Info and Video_Time must both be non-empty for a bookmark
        /// to be saved.
        /// </summary>
        public string Video_ID;
        public string Video_Time;
        public string Bookmark_Info;

        /// <summary>
        /// MQTT topic that outgoing chat and reactions are published to. The constructor sets it to
        /// its chat_node argument plus "_chat".
        /// </summary>
        public string topic_chatNode;
        public string Chat_Node = "1234";
        /// <summary>
        /// Child names under the room. Chat_Node_1To1 holds a list per user under that user's ID,
        /// and Chat_Node_1ToM holds one list for the room; SendMessage posts to both.
        /// Chat_Node_Status_Update holds the per-user presence written by Update_Status.
        /// </summary>
        public string Chat_Node_1To1 = "1TO1";
        public string Chat_Node_1ToM = "1TOM";
        public string Chat_Node_Status_Update = "User";

        /// <summary>
        /// Child that holds poll records by key. Answers are written under
        /// Poll_Node/key/users/userId.
        /// </summary>
        public string Poll_Node = "Poll";

        #region Session Data

        private string User_Name = "";
        private string ID = "";
        private string Course_Id = "";
        private string Mobile = "";

        /// <summary>
        /// Polls in display order, front first. Get_Poll_Data_From_Server replaces the whole list,
        /// and later arrivals are inserted at index 0. Guarded by Poll_LOCK.
        /// </summary>
        private List<Poll_Data> Poll_List = new List<Poll_Data>();
        private List<Poll_Pdf> PDF_List = new List<Poll_Pdf>();
        private List<Poll_Index> Index_List = new List<Poll_Index>();
        private List<Bookmark> Bookmark_List = new List<Bookmark>();

        /// <summary>
        /// Live chat settings from the video data, and an empty Live_Chat until
        /// Get_Poll_Data_From_Server replaces it. Its is_firebase value picks the transport: "0"
        /// selects MQTT and "1" Firebase. Any other value goes to Firebase in UserControl_Loaded
        /// and SendMessage, but to the HTTP poll service in the poll handlers.
        /// </summary>
        private Live_Chat livechatdata = new Live_Chat();


        /// <summary>
        /// Whether this user has sent a message in the room. SendMessage writes it to Firebase the
        /// first time, Load_Subscribe_Chat reloads it, and Update_Status includes it in the
        /// presence record.
        /// </summary>
        private bool interact;
        string joined_at = "";
        string vod_chat = "";
        /// <summary>
        /// Option "1" to "4" last chosen in Poll_MouseDown.
        /// </summary>
        string poll = "";
        #endregion Session Data



        /// <summary>
        /// Builds the control for one video; network work does not start until UserControl_Loaded.
        /// A locked room, or a video that is not live, starts with the compose row hidden. The send
        /// worker and the send, reaction and poll-hiding timers are wired here; the chat, poll and
        /// badge timers are wired on load.
        /// </summary>
        public Chat_Control(string user_name, string mobile, string id, string chat_node, int video_id, string course_id, bool is_locked, bool Is_Live_Video, string is_vod_chat, Bottom Bottom_menu)
        {
            InitializeComponent();
            // The XAML binds colours, logo and version to this copy of the client details through
            // DataContext.
            Client_details client = new Client_details();
            client.secondarycolor = App.clientdetails.secondarycolor;
            client.primarycolor = App.clientdetails.primarycolor;
            client.logopath = App.clientdetails.logopath;
            client.version = App.clientdetails.version;
            client.complementary_color = App.clientdetails.complementary_color;
            client.foreground_color_1 = App.clientdetails.foreground_color_1;
            this.DataContext = client;
            User_Name = user_name;
            Mobile = mobile;
            bottom = Bottom_menu;
            ID = id;
            // Outgoing MQTT topic; the Firebase room key is the plain chat_node.
            topic_chatNode = chat_node + "_chat";
            Chat_Node = chat_node;
            Video_Id = video_id;
            Course_Id = course_id;
            this.Is_Live_Video = Is_Live_Video;
            this.vod_chat = is_vod_chat;
            // Either condition gives no compose row. In both cases Is_Locked is kept equal to the
            // row's closed state.
            if (is_locked || !(Is_Live_Video))
            {
                Compose_Area_Grid_Row.Height = new GridLength(0);
                Is_Locked = true;
            }
            else
            {
                Compose_Area_Grid_Row.Height = new GridLength(40);
                Is_Locked = false;
            }

            Message_Sending_Worker.DoWork += Message_Sending_Worker_DoWork;

            messageDelayTimer = new DispatcherTimer();
            messageDelayTimer.Interval = TimeSpan.FromSeconds(1);
            messageDelayTimer.Tick += MessageDelayTimer_Tick;

            Poll_Hiding_Timer.Tick += Poll_Hiding_Timer_Tick;
            Poll_Hiding_Timer.Interval = TimeSpan.FromSeconds(3);

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1000)
            };
            _timer.Tick += _timer_Tick;
            Poll_Answering_worker.DoWork += Poll_Answering_worker_DoWork;
            // An isPinEnable of "0" hides the pin tab and "1" shows it; any other value keeps the
            // XAML default. A video that is not live then hides the pin tab and the Q&A tab
            // regardless.
            if (App.isPinEnable == "0")
            {
                Pin_Btn.Visibility = Visibility.Hidden;
            }
            if (App.isPinEnable == "1")

            {
                Pin_Btn.Visibility = Visibility.Visible;
            }
            if (!Is_Live_Video)
            {
                Pin_Btn.Visibility = Visibility.Hidden;
                Qns_Btn.Visibility = Visibility.Hidden;
            }
            else
            {
                Pin_Btn.SetValue(Grid.ColumnProperty, 2);
            }
        }

        /// <summary>
        /// Counts down the reaction cooldown. StartTimer sets 30000 and shows 30. The first tick
        /// leaves 29000 and shows 29, and the thirtieth reaches 0, stops the timer and brings back
        /// the reaction button.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            _remainingTime -= 1000; // Decrease remaining time by 1 second
            int seconds = _remainingTime / 1000;
            countdownTextBlock.Text = seconds.ToString();
            if (_remainingTime <= 0)
            {
                _timer.Stop();
                _isTimerRunning = false;
                defaultemoji.Visibility = Visibility.Visible;
                reactionbutton.IsEnabled = true;
                countdownTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Raised after most clicks here so the host can take keyboard focus back. Event args are
        /// null.
        /// </summary>
        public void Focus_On_Parent_Main_Window()
        {
            if (Focus_On_Main_Window != null)
            {
                Focus_On_Main_Window(this, null);
            }
        }
        /// <summary>
        /// Chooses the panel layout from three cases: live video without VOD chat, VOD chat ("1"),
        /// and everything else, which gets index and bookmark tabs. The session fetch runs first
        /// because every branch reads what it sets.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Reset_Chat_Unread_Count();
            Reset_Poll_Unread_Count();
            Reset_Upvotes_Unread_Count();

            // Wired on load. The 0.1 s chat tick and the 1 s poll tick set how long a burst of
            // arrivals is held before a redraw.
            LiveMessageSettingTimer.Tick += LiveMessageSettingTimer_Tick;
            LiveMessageSettingTimer.Interval = TimeSpan.FromSeconds(.1);
            PollSettingTimer.Tick += PollSettingTimer_Tick;
            PollSettingTimer.Interval = TimeSpan.FromSeconds(1);
            Notification_Timer.Tick += Notification_Timer_Tick;
            Notification_Timer.Interval = TimeSpan.FromSeconds(0.5);
            // Get_Poll_Data_From_Server contains no await, so it runs to the end here even though
            // it is not awaited. That is why livechatdata, public_chat and p_chat_user are set
            // before the branches below read them. Passing true asks it to start PollSettingTimer
            // for the first poll draw.
            Get_Poll_Data_From_Server(true);

            Chat_Holder_Scroll.Visibility = Visibility.Collapsed;
            if (Is_Live_Video && vod_chat != "1")
            {
                Chat_Btn.Visibility = Visibility.Visible;
                // Calls the tab handler directly to open the chat tab. The handler never reads its
                // event args, so null is accepted.
                Chat_Btn_MouseDown(Chat_Btn, null);
                // The poll tab appears only when the bottom menu's poll_management is "1".
                if (bottom.poll_management == "1")
                {
                    Poll_Btn.Visibility = Visibility.Visible;
                }
                else
                {
                    Poll_Btn.Visibility = Visibility.Collapsed;
                }


                Index_Btn.Visibility = Visibility.Collapsed;
                Bookmark_Btn.Visibility = Visibility.Collapsed;
                if (livechatdata.is_firebase == "0")
                {
                    // Connects on a pool thread, so the UI thread is not held while the broker
                    // named by livechatdata.listenUrl is reached. UI changes are sent back through
                    // Dispatcher.Invoke.
                    Task xmppconnecttask = Task.Run(() =>
                    {
                        try
                        {
                            httpClient = new HttpClient();
                            mqttClient = new MqttClient(livechatdata.listenUrl);
                            mqttClient.MqttMsgPublishReceived += MqttClient_MqttMsgPublishReceived;
                            // Listens on the chat topic and the settings topic with QoS 2, exactly
                            // once. Both topics arrive in MqttClient_MqttMsgPublishReceived.
                            mqttClient.Subscribe(new string[] { livechatdata.chat_node }, new byte[] { MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE });
                            mqttClient.Subscribe(new string[] { livechatdata.setting_node }, new byte[] { MqttMsgBase.QOS_LEVEL_EXACTLY_ONCE });
                            mqttClient.Connect(Properties.Settings.Default.USER_ID, Properties.Settings.Default.Name, Properties.Settings.Default.CST_ID);

                            // Dispatch UI updates to the main thread
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The initial lock state comes from the settings loaded with the
                                // video data. Later room_lock, user_lock and their unlocks arrive
                                // as broker messages.
                                if (livechatdata.type == "user_lock" || livechatdata?.type == "room_lock")
                                {
                                    Compose_Area_Grid_Row.Height = new GridLength(0);
                                    Is_Locked = true;
                                }
                                else
                                {
                                    Compose_Area_Grid_Row.Height = new GridLength(40);
                                    Is_Locked = false;
                                }

                                // A missing emoji_type counts as locked, so reactions stay hidden
                                // unless the settings unlock them.
                                if (livechatdata.emoji_type == "emoji_lock" || livechatdata.emoji_type == null)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        emojicolumn.Width = new GridLength(0);
                                        reactionbutton.Visibility = Visibility.Collapsed;
                                        emoji_Is_Locked = true;
                                    });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        emojicolumn.Width = new GridLength(40);
                                        reactionbutton.Visibility = Visibility.Visible;
                                        emoji_Is_Locked = false;
                                    });
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            // Any failure while connecting leaves the compose row closed, so there
                            // is no composer for a room with no connection.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Compose_Area_Grid_Row.Height = new GridLength(0);
                                Is_Locked = true;
                            });
                        }
                    });
                    await Task.WhenAll(xmppconnecttask);
                }
                else
                {
                    // Firebase mode hides reactions and the Q&A tab. Both post through the MQTT
                    // client or httpClient, and this branch creates neither.
                    Client1 = new FirebaseClient(BasePath);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        emojicolumn.Width = new GridLength(0);
                        reactionbutton.Visibility = Visibility.Collapsed;
                        emoji_Is_Locked = true;
                        Qns_Btn.Visibility = Visibility.Collapsed;
                    });
                    // Load_Subscribe_Chat runs on a pool thread. Its stream callbacks send their
                    // own UI changes through the dispatcher.
                    await Task.Run(async () => await Load_Subscribe_Chat().ConfigureAwait(false));
                    // is_poll_added is a separate stream that announces polls. Set_Poll_Messages
                    // fetches a poll only when its key was not present at subscription time;
                    // delete events are ignored.
                    IsPollAdded_Listner = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child("is_poll_added")
                                      .AsObservable<WelneNia.Models.MessageToSend>()
                                     .Subscribe(message =>
                                     {
                                         if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                                         {
                                             Set_Poll_Messages(message);
                                         }
                                     });
                }
            }
            else if (vod_chat == "1")
            {
                // VOD chat uses Firebase whatever is_firebase says, and only the chat tab is
                // shown.
                Client1 = new FirebaseClient(BasePath);
                Chat_Btn.Visibility = Visibility.Visible;
                Poll_Btn.Visibility = Visibility.Collapsed;
                Index_Btn.Visibility = Visibility.Collapsed;
                Bookmark_Btn.Visibility = Visibility.Collapsed;
                await Task.Run(async () => await Load_Subscribe_Chat().ConfigureAwait(false));
                Chat_Btn_MouseDown(Chat_Btn, null);
                IsPollAdded_Listner = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child("is_poll_added")
                                      .AsObservable<WelneNia.Models.MessageToSend>()
                                     .Subscribe(message =>
                                     {
                                         if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                                         {
                                             Set_Poll_Messages(message);
                                         }
                                     });

            }
            else
            {
                // Recorded video without VOD chat gets index and bookmark tabs, and opens on
                // bookmarks.
                Chat_Btn.Visibility = Visibility.Collapsed;
                Poll_Btn.Visibility = Visibility.Collapsed;
                Index_Btn.Visibility = Visibility.Visible;
                Bookmark_Btn.Visibility = Visibility.Visible;
                Bookmark_Btn_MouseDown(Bookmark_Btn, null);
            }
        }

        /// <summary>
        /// Shows a result card for a poll returned by the HTTP poll service. Attempt counts arrive
        /// as strings. Percentages use integer division, so counts 1, 1, 1, 0 give 33, 33, 33, 0. A
        /// total of 0 gives 0 for every option instead of dividing by zero, and a blank my_answer
        /// counts as 0.
        /// </summary>
        private void DisplayResultFromWebSocket(WelneNia.Models.websocket_Poll_Model.Message poll)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                int attempt1 = int.Parse(poll.attempt_1);
                int attempt2 = int.Parse(poll.attempt_2);
                int attempt3 = int.Parse(poll.attempt_3);
                int attempt4 = int.Parse(poll.attempt_4);
                var totalAttempts = attempt1 + attempt2 + attempt3 + attempt4;



                var Result_Displayer = new Poll_Result_Displayer("Quiz",
                                                                  poll.question,
                                                                  poll.option_1,
                                                                  poll.option_2,
                                                                  poll.option_3,
                                                                  poll.option_4,
                                                                  totalAttempts == 0 ? 0 : (int.Parse(poll.attempt_1) * 100) / totalAttempts,
                                                                  totalAttempts == 0 ? 0 : (int.Parse(poll.attempt_2) * 100) / totalAttempts,
                                                                  totalAttempts == 0 ? 0 : (int.Parse(poll.attempt_3) * 100) / totalAttempts,
                                                                  totalAttempts == 0 ? 0 : (int.Parse(poll.attempt_4) * 100) / totalAttempts,
                                                                  int.Parse(poll.answer),
                                                                  int.Parse(string.IsNullOrWhiteSpace(poll.my_answer) ? "0" : poll.my_answer));
                Result_Displayer.Close_Click += Poll_result_displayer_Close_Click;
                Result_Displayer.Tag = poll;

                Take_Poll_And_Result_Holder.Children.Clear();
                Take_Poll_And_Result_Holder.Children.Add(Result_Displayer);
                Take_Poll_And_Result_Holder.Visibility = Visibility.Visible;
            });

        }
        /// <summary>
        /// Handles every broker message on the MQTT client's thread, so each UI change goes through
        /// the dispatcher. The JSON "type" field selects the action: polls, lock and unlock
        /// commands for the room, the user or reactions, changes of room scope, chat text, emoji
        /// reactions, Q&amp;A notices and the end of the video. Unknown types are ignored.
        /// </summary>
        private async void MqttClient_MqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
        {
            string receivedMessage = Encoding.UTF8.GetString(e.Message);

            // Check the type property within the received JSON message
            JObject parsedMessage = JObject.Parse(receivedMessage);
            string messageType = parsedMessage["type"]?.ToString();

            switch (messageType)
            {
                case "poll":
                    try
                    {
                        // The whole message is deserialized again as a poll envelope; the poll
                        // itself sits in its message property.
                        websocket_Poll_DataNew pollData = JsonConvert.DeserializeObject<websocket_Poll_DataNew>(receivedMessage);

                        if (pollData.message != null)
                        {
                            Message Poll_Data_Getter = pollData.message;
                            if (Poll_Data_Getter != null)
                            {
                                // Copies the broker poll into a Poll_Data. firebase_key takes the
                                // id because later submit, result and leaderboard requests send
                                // firebase_key as the poll id. valid_till falls back to a fixed
                                // value when absent.
                                Poll_Data poll = new Poll_Data
                                {
                                    attempt_1 = Poll_Data_Getter.attempt_1,
                                    attempt_2 = Poll_Data_Getter.attempt_2,
                                    attempt_3 = Poll_Data_Getter.attempt_3,
                                    attempt_4 = Poll_Data_Getter.attempt_4,
                                    video_id = Poll_Data_Getter.video_id,
                                    option_1 = Poll_Data_Getter.option_1,
                                    option_2 = Poll_Data_Getter.option_2,
                                    option_3 = Poll_Data_Getter.option_3,
                                    option_4 = Poll_Data_Getter.option_4,
                                    answer = Poll_Data_Getter.answer,
                                    delay = Poll_Data_Getter.delay,
                                    id = Poll_Data_Getter.id,
                                    firebase_key = Poll_Data_Getter.id,
                                    status = Poll_Data_Getter.status,
                                    question = Poll_Data_Getter.question,
                                    valid_till = Poll_Data_Getter.valid_till?.ToString() ?? "1715793614",
                                    disable_result = Poll_Data_Getter.disable_result
                                };

                                lock (Poll_LOCK)
                                {
                                    // Inserted at the front so the newest poll is drawn first.
                                    Poll_List.Insert(0, poll);
                                }

                                // PollTimerJerry is not raised on this path, so the first tick
                                // finds the counters equal and redraws the poll list about 1 s
                                // later.
                                if (!PollSettingTimer.IsEnabled)
                                {
                                    PollSettingTimer.Start();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A malformed poll shows a message box; the handler then goes on and
                        // breaks out normally.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(ex.Message + " Error113");
                        });
                    }

                    break;
                case "publishDoubt":
                    // Only raises the Q&A badge. The doubts themselves are fetched when the Q&A
                    // tab is opened.
                    Increase_Upvotes_Unread_Count();
                    break;
                case "emojiReaction":
                    Dispatcher.Invoke(() => {

                        var ReactionMessage = JsonConvert.DeserializeObject<ReactionMessage>(receivedMessage);
                        // The start point is a random spot over the send button, mapped into this
                        // control's coordinates and moved 1 px left. Example: a 40×40 button whose
                        // top-left maps to (200, 300) gives x from 199 to under 239 and y from 300
                        // to under 340.
                        Point sendbtntopoint = Send_Btn.TransformToAncestor(this).Transform(new Point(-1, 0));

                        double sendbtnwidth = Send_Btn.ActualWidth;
                        double sendbtnheight = Send_Btn.ActualHeight;
                        Random random = new Random();
                        double songez_x = random.NextDouble() * (sendbtnwidth);
                        double songez_y = random.NextDouble() * (sendbtnheight);
                        Point startPosition = new Point(sendbtntopoint.X + songez_x, sendbtntopoint.Y + songez_y);

                        // Create and match the reaction with an emoji
                        Border reactionBorder = new Border
                        {
                            Background = Brushes.Transparent,
                            CornerRadius = new CornerRadius(30),
                            Padding = new Thickness(5),
                            Width = 60,
                            Height = 60,
                            Visibility = Visibility.Visible,
                            Child = new Emoji.Wpf.TextBlock
                            {
                                Text = ReactionMessage.message,
                                FontSize = 32,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center
                            },

                        };
                        // Position the reaction on the canvas
                        Canvas.SetLeft(reactionBorder, startPosition.X);
                        Canvas.SetTop(reactionBorder, startPosition.Y);

                        // The border is placed on ReactionCanvas before StartReactionAnimation
                        // runs, so the animation targets an element that is already shown.
                        ReactionCanvas.Children.Add(reactionBorder);
                        StartReactionAnimation(reactionBorder, startPosition);
                    });
                    await Task.Delay(200);


                    break;

                case "room_lock":
                    Application.Current.Dispatcher.Invoke(() =>
                    {

                        Compose_Area_Grid_Row.Height = new GridLength(0);
                        Is_Locked = true;

                    });
                    break;
                case "room_unlock":
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Compose_Area_Grid_Row.Height = new GridLength(40);
                        Is_Locked = false;

                    });
                    break;

                case "emoji_lock":
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        emojicolumn.Width = new GridLength(0);
                        reactionbutton.Visibility = Visibility.Collapsed;
                        // Also closes an open emoji picker, so a reaction cannot be chosen after
                        // the lock.
                        EmojiPanel.Visibility = Visibility.Collapsed;

                        emoji_Is_Locked = true;
                    });
                    break;

                case "emoji_unlock":
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        emojicolumn.Width = new GridLength(40);
                        reactionbutton.Visibility = Visibility.Visible;
                        emoji_Is_Locked = false;
                    });
                    break;


                case "user_lock":
                    // user_lock and user_unlock apply only when locked_user_id equals this user's
                    // stored USER_ID. For any other user the message is ignored.
                    if (parsedMessage["locked_user_id"]?.ToString() == Properties.Settings.Default.USER_ID)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {

                            Compose_Area_Grid_Row.Height = new GridLength(0);
                            Is_Locked = true;
                        });

                    }
                    break;
                case "user_unlock":
                    if (parsedMessage["locked_user_id"]?.ToString() == Properties.Settings.Default.USER_ID)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Compose_Area_Grid_Row.Height = new GridLength(40);
                            Is_Locked = false;

                        });

                    }
                    break;


                case "public_chat":
                    // Changes only which later broker messages setMessageForEMQX shows. Messages
                    // already drawn stay where they are.
                    public_chat = true;
                    break;
                case "private_chat":
                    public_chat = false;
                    break;

                case "text":
                    // Chat text from the broker goes through the same buffer and redraw as
                    // Firebase messages.
                    MessageToSend Message_getter1 = JsonConvert.DeserializeObject<MessageToSend>(receivedMessage);
                    setMessageForEMQX(Message_getter1);
                    break;

                case "videoCompleted":
                    // Passes the end of the video to whoever handles End_session, with null args.
                    if (End_session != null)
                    {
                        End_session(this, null);
                    }
                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// Runs on the worker thread but moves straight to the UI thread, where it builds the text
        /// message and awaits SendMessage. Errors inside show a message box; the outer catch takes
        /// anything else.
        /// </summary>
        private async void Message_Sending_Worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is string message)
            {
                try
                {
                    await Dispatcher.InvokeAsync(async () =>
                    {
                        try
                        {
                            // The date is server time minus 5 h 30 min, in Unix milliseconds.
                            // Parse_Date_Time adds the same 5 h 30 min back when it reads a
                            // numeric date, so the shown time equals the server time at sending.
                            MessageToSend Message_Container = new MessageToSend
                            {
                                id = ID,
                                message = message,
                                is_active = "1",
                                name = User_Name,
                                type = "text",
                                date = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds(),
                                profile_picture = Properties.Settings.Default.User_Profile,
                                platform = "3",
                                course_id = Course_Id,
                                isplaying = false,
                                UserName = User_Name
                            };

                            await SendMessage(Message_Container);
                        }
                        catch (Exception ex)
                        {
                           Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(ex.ToString() + "Error114");
                            });
                        }
                    });

                }
                catch
                {
                }
            }

        }
        /// <summary>
        /// Sends one message by the active transport. In MQTT mode the pin flag is reset to "0" and
        /// the JSON is published to topic_chatNode. In Firebase mode it is posted both to this
        /// user's node under Chat_Node_1To1 and to the room node under Chat_Node_1ToM, so it is
        /// found whichever node Load_Subscribe_Chat listens to; failures are only written to the
        /// console.
        /// </summary>
        public async Task SendMessage(MessageToSend message)
        {
            if (livechatdata.is_firebase == "0")
            {
                message.pin = "0";
                var serializeObject = JsonConvert.SerializeObject(message);
                mqttClient.Publish(topic_chatNode, Encoding.UTF8.GetBytes(serializeObject));
            }
            else
            {
                try
                {
                    var taskToWhole = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1To1).Child(ID)
                .PostAsync(message, true);


                    var taskToTopper = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1ToM)
                    .PostAsync(message, true);
                    await Task.WhenAll(taskToWhole, taskToTopper).ConfigureAwait(false);
                    // interact is set before the write, so the flag is written at most once for
                    // each control, even if that write fails.
                    if (!interact)
                    {
                        interact = true;
                        await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_Status_Update).Child(ID).Child("interact").PutAsync("1").ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error in SendMessage: {ex}");
                }

                // After each Firebase send this re-reads interact and joined_at, re-subscribes the
                // streams and writes online status again.
                await Load_Subscribe_Chat().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Turns a broker text message into a MessageDisplayerInfo. The sender's name becomes
        /// UserName and Name gets a fresh GUID. Each broker message therefore has its own key in
        /// Already_Added_Messages and is drawn once, even when its text repeats.
        /// </summary>
        private void setMessageForEMQX(MessageToSend message)
        {
            string user_id = message.name;
            DateTimeOffset date_time = Parse_Date_Time((message.date).ToString());
            string actualMessage = "";
            bool isForMe;
            MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
            {
                UserID = message.id,
                UserName = message.UserName,
                Message = message.message,
                Self_Message = message.id == ID,
                UserImage = Properties.Settings.Default.User_Profile,
                date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                Name = user_id,
                pin = message.id == ID ? message.pin : "0",
                type = message.type,
            };
            actualMessage = Guid.NewGuid().ToString();
            Msg_info.UserName = Msg_info.Name;
            Msg_info.Name = actualMessage;

            // Needs p_chat_user, which Get_Poll_Data_From_Server sets. Example: "12, 15," splits
            // into 12 and 15 after trimming and dropping the empty entry, so a message from id 15
            // is shown even in a private room.
            List<string> Message_To_User1 = p_chat_user.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray().ToList();
            isForMe = Message_To_User1.Contains(message.id);
            // Shown when the room is public or the sender is listed. Otherwise it is shown only
            // when its platform is "0" or it comes from this user.
            if (public_chat || isForMe)
            {
                lock (Live_LOCK)
                {
                    // LiveTimerJerry is not raised on this path, so the next 0.1 s tick redraws.
                    addOrUpdateList(Msg_info);
                    LiveMessageSettingTimer.Start();
                }
                Increase_Chat_Unread_Count();
            }
            else
            {
                if (message.platform == "0" || message.id == Properties.Settings.Default.USER_ID)
                {
                    lock (Live_LOCK)
                    {
                        addOrUpdateList(Msg_info);
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();

                }
            }
        }
        /// <summary>
        /// Ends every stream this control opened, then writes the offline status. Update_Status
        /// swallows its own failures, including the case where Client1 was never created.
        /// </summary>
        public void Dispose_Objects()
        {
            if (Subscribe_Live1 != null)
            {
                Subscribe_Live1.Dispose();
                Subscribe_Live1 = null;
            }

            if (Subscribe_Live2 != null)
            {
                Subscribe_Live2.Dispose();
                Subscribe_Live2 = null;
            }
            chatModeSubscription?.Dispose();
            chatRoomStatus?.Dispose();
            chatindividualstatus?.Dispose();
            IsPollAdded_Listner?.Dispose();
            Update_Status(false);
        }

        /// <summary>
        /// Writes this user's presence under Chat_Node_Status_Update/ID as one whole record. Online
        /// writes the string "true"; offline writes the current server time in Unix milliseconds as
        /// a string in the same field. interact is written as "1" or null, and joined_at gets the
        /// server time again on each call.
        /// </summary>
        public async void Update_Status(bool Online)
        {
            try
            {
                if (Online)
                {
                    await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_Status_Update).Child(ID).PutAsync(new Chatting_Status_Update_online
                    {
                        id = ID,
                        name = User_Name,
                        online = "true",
                        profile_picture = Properties.Settings.Default.User_Profile,
                        type = "3",
                        mobile = Mobile,
                        interact = interact ? "1" : null,
                        joined_at = App.Server_Time.ToUnixTimeMilliseconds()



                    });
                }
                else
                {
                    await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_Status_Update).Child(ID).PutAsync(new Chatting_Status_Update_Offline
                    {
                        id = ID,
                        name = User_Name,
                        online = App.Server_Time.ToUnixTimeMilliseconds().ToString(),
                        profile_picture = Properties.Settings.Default.User_Profile,
                        type = "3",
                        mobile = Mobile,
                        interact = interact ? "1" : null,
                        joined_at = App.Server_Time.ToUnixTimeMilliseconds()

                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the Firebase streams for room settings and messages, and loads this user's saved
        /// state. Three setting streams drive the compose lock and the room scope. The message
        /// stream depends on public_chat as it is at call time, so a later roomStatus change takes
        /// effect at the next call, which SendMessage makes after each send. All failures are
        /// swallowed.
        /// </summary>
        private async Task Load_Subscribe_Chat()
        {

            try

            {
                // Called again after every send: the listeners of the last call are ended before
                // they are replaced, so no stream is left running beside its successor.
                chatModeSubscription?.Dispose();
                // chat_mode "0" opens the compose row for the whole room and "1" closes it; any
                // other value changes nothing.
                chatModeSubscription = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child("chat_mode").AsObservable<string>().Subscribe(snapshot =>
                 {
                     string scope_check = snapshot.Object;
                     if (scope_check == "0") // unlocked
                     {
                         Application.Current.Dispatcher.Invoke(() =>
                         {

                             Compose_Area_Grid_Row.Height = new GridLength(40);
                             Is_Locked = false;
                         });
                     }
                     else if (scope_check == "1") // locked
                     {
                         Application.Current.Dispatcher.Invoke(() =>
                         {
                             Compose_Area_Grid_Row.Height = new GridLength(0);
                             Is_Locked = true;
                         });
                     }
                 });

                chatRoomStatus?.Dispose();
                // roomStatus "0" makes the room public and "1" private. Like chat_mode, other
                // values are ignored.
                chatRoomStatus = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child("roomStatus").AsObservable<string>().Subscribe(snapshot =>
                {
                    string scope_check = snapshot.Object;
                    if (scope_check == "0") // public chat
                    {

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            public_chat = true;
                        });
                    }
                    else if (scope_check == "1") // private chat
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            public_chat = false;
                        });
                    }
                });

                chatindividualstatus?.Dispose();
                // Streams the children of this user's status node and reacts only to the
                // is_chat_locked key. A lock on one user therefore closes only that user's compose
                // row.
                chatindividualstatus = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child("User").Child(App.User_ID).AsObservable<string>().Subscribe(snapshot =>
                {
                    if (snapshot.Key == "is_chat_locked")
                    {
                        if (snapshot.Object != null)
                        {
                            string scope_check = snapshot.Object;
                            if (scope_check == "0")
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {

                                    Compose_Area_Grid_Row.Height = new GridLength(40);
                                    Is_Locked = false;
                                });
                            }
                            else if (scope_check == "1")
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Compose_Area_Grid_Row.Height = new GridLength(0);
                                    Is_Locked = true;
                                });
                            }
                        }
                    }
                });
                // The existing keys are read before subscribing, so Set_Message can skip poll
                // messages that were already there.
                if (public_chat)
                {
                    var Pre_store_List1 = await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1ToM).Child(ID).Shallow().OnceAsync<bool>();
                    Pre_Message_List = Pre_store_List1.ToList();
                    var User_Status = (await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_Status_Update).Child(ID).OnceAsync<string>()).ToList();
                    var interactstatus = User_Status.Where(x => x.Key == "interact").FirstOrDefault();
                    var interactTime = User_Status.Where(x => x.Key == "joined_at").FirstOrDefault();
                    // A missing interact key means the user has not yet sent a message.
                    if (interactstatus != null)
                    {
                        interact = interactstatus.Object == "1";
                    }
                    else
                    {
                        interact = false;
                    }

                    // In public scope the stored joined_at is kept only when interact is also
                    // present. Otherwise joined_at becomes server time minus 5 h 30 min, in Unix
                    // milliseconds.
                    if (interactTime != null && interactstatus != null)
                    {
                        joined_at = interactTime.Object;
                    }
                    else
                    {
                        joined_at = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds().ToString();
                    }

                    Subscribe_Live1?.Dispose();
                    // On live video, for the app ids listed here, messages go to
                    // setMessageForNextToppers, which keeps the raw time instead of a formatted
                    // date. All others go to Set_Message.
                    if (Is_Live_Video && (App.clientdetails.appid == "493" || App.clientdetails.appid == "540" || App.clientdetails.appid == "655"))
                    {
                        Subscribe_Live1 = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1ToM)
                                     .AsObservable<WelneNia.Models.MessageToSend>()
                                    .Subscribe(message =>
                                    {
                                        if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                                        {

                                            setMessageForNextToppers(message);

                                        }
                                    });

                    }
                    else
                    {
                        Subscribe_Live1 = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1ToM)
                                   .AsObservable<WelneNia.Models.MessageToSend>()
                                  .Subscribe(message =>
                                  {

                                      if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                                      {
                                          Set_Message(message);

                                      }
                                  });
                    }
                }
                else
                {
                    // Private scope reads and streams this user's own node under Chat_Node_1To1.
                    var Pre_store_List1 = await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1To1).Child(ID).Shallow().OnceAsync<bool>();
                    Pre_Message_List = Pre_store_List1.ToList();
                    var User_Status = (await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_Status_Update).Child(ID).OnceAsync<string>()).ToList();
                    var interactstatus = User_Status.Where(x => x.Key == "interact").FirstOrDefault();
                    var interactTime = User_Status.Where(x => x.Key == "joined_at").FirstOrDefault();
                    if (interactstatus != null)
                    {
                        interact = interactstatus.Object == "1";
                    }
                    else
                    {
                        interact = false;
                    }

                    // Here joined_at needs only its own key to be present, unlike the public
                    // branch.
                    if (interactTime != null)
                    {
                        try
                        {
                            joined_at = interactTime.Object;

                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        joined_at = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds().ToString();
                    }

                    Subscribe_Live1?.Dispose();
                    if (Is_Live_Video && (App.clientdetails.appid == "493" || App.clientdetails.appid == "540" || App.clientdetails.appid == "655"))
                    {
                        Subscribe_Live1 = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1To1 + "/" + App.User_ID)
                            .AsObservable<WelneNia.Models.MessageToSend>()
                               .Subscribe(message =>
                               {
                                   if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                                   {
                                       setMessageForNextToppers(message);
                                   }
                               });
                    }
                    else
                    {
                        Subscribe_Live1 = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1To1).Child(ID)
                      .AsObservable<WelneNia.Models.MessageToSend>()
                     .Subscribe(message =>
                     {
                         if (message.EventType != Firebase.Database.Streaming.FirebaseEventType.Delete)
                         {
                             Set_Message(message);
                         }
                     });
                    }
                }
                // Marks the user online only after the streams are open.
                Update_Status(true);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Handles events from the is_poll_added stream. Only "poll" messages whose key was absent
        /// from the snapshot start a poll fetch. No badge is raised here; Add_Poll raises it during
        /// the redraw.
        /// </summary>
        private void Set_Poll_Messages(Firebase.Database.Streaming.FirebaseEvent<WelneNia.Models.MessageToSend> message)
        {
            try
            {
                if (message.Object.type == "poll")
                {
                    if (!Pre_Message_List.Any(x => x.Key == message.Key))
                    {
                        // Started without await, so the fetch and the list update finish later.
                        Setting_Poll_From_Poll_Message(message);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Last full read of the Poll node. Setting_Poll_From_Poll_Message and the show-result
        /// handler each overwrite it.
        /// </summary>
        private IReadOnlyCollection<Firebase.Database.FirebaseObject<WelneNia.Models.Poll_Data>> firebase_database_poll_data;
        /// <summary>
        /// Routes one message from the Firebase message stream. Polls that are new since the
        /// snapshot start a poll fetch and raise the poll badge. Text, pdf, audio, url and image
        /// messages become MessageDisplayerInfo entries queued for the next redraw; other types are
        /// dropped. Any failure, such as a null Object, ends in the empty catch.
        /// </summary>
        private void Set_Message(Firebase.Database.FirebaseObject<MessageToSend> message)
        {
            try
            {
                if (message.Object.type == "poll")
                {
                    if (!Pre_Message_List.Any(x => x.Key == message.Key))
                    {
                        Setting_Poll_From_Poll_Message(message);
                        Increase_Poll_Unread_Count();
                    }
                }
                else
                {
                    if (message.Object.type == "text")
                    {
                        // Text keys drop their first character. Message_PinClick puts a "-" back
                        // in front of Name to rebuild the node key.
                        string get_Key = message.Key.Substring(1);
                        DateTimeOffset date_time = Parse_Date_Time((message.Object.date).ToString());
                        MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                        {
                            UserID = message.Object.id,
                            UserName = message.Object.name,
                            Message = message.Object.message,
                            Self_Message = message.Object.id == ID,
                            UserImage = Properties.Settings.Default.User_Profile,
                            date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                            Name = get_Key,
                            pin = message.Object.id == ID ? message.Object.pin : "0",
                            type = message.Object.type
                        };
                        lock (Live_LOCK)
                        {
                            Message_List.Add(Msg_info);
                            // Raises LiveTimerJerry by 1 unless it already leads LiveTimerTom by
                            // 2, which holds the redraw back while messages keep arriving.
                            LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                            LiveMessageSettingTimer.Start();
                        }

                        Increase_Chat_Unread_Count();
                    }
                    else if (message.Object.type == "pdf")
                    {
                        // Other types remove every "-" from the key to form Name, not just the
                        // first character.
                        string get_Key = message.Key.Replace("-", "");

                        DateTimeOffset date_time = Parse_Date_Time((message.Object.date).ToString());
                        MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                        {
                            UserID = message.Object.id,
                            UserName = message.Object.name,
                            Message = message.Object.message,
                            Self_Message = message.Object.id == ID,
                            UserImage = Properties.Settings.Default.User_Profile,
                            date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                            Name = get_Key,
                            pin = message.Object.pin,
                            type = message.Object.type
                        };
                        lock (Live_LOCK)
                        {
                            Message_List.Add(Msg_info);
                            LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                            LiveMessageSettingTimer.Start();
                        }

                        Increase_Chat_Unread_Count();
                    }
                    else if (message.Object.type == "audio")
                    {
                        string get_Key = message.Key.Replace("-", "");

                        DateTimeOffset date_time = Parse_Date_Time((message.Object.date).ToString());
                        MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                        {
                            UserID = message.Object.id,
                            UserName = message.Object.name,
                            Message = message.Object.message,
                            Self_Message = message.Object.id == ID,
                            UserImage = Properties.Settings.Default.User_Profile,
                            date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                            Name = get_Key,
                            pin = message.Object.pin,
                            type = message.Object.type
                        };
                        lock (Live_LOCK)
                        {
                            Message_List.Add(Msg_info);
                            LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                            LiveMessageSettingTimer.Start();
                        }

                        Increase_Chat_Unread_Count();
                    }
                    else if (message.Object.type == "url")
                    {
                        string get_Key = message.Key.Replace("-", "");

                        DateTimeOffset date_time = Parse_Date_Time((message.Object.date).ToString());
                        MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                        {
                            UserID = message.Object.id,
                            UserName = message.Object.name,
                            Message = message.Object.message,
                            Self_Message = message.Object.id == ID,
                            UserImage = Properties.Settings.Default.User_Profile,
                            date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                            Name = get_Key,
                            pin = message.Object.pin,
                            type = message.Object.type
                        };
                        lock (Live_LOCK)
                        {
                            Message_List.Add(Msg_info);
                            LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                            LiveMessageSettingTimer.Start();
                        }

                        Increase_Chat_Unread_Count();
                    }
                    else if (message.Object.type == "image")
                    {
                        string get_Key = message.Key.Replace("-", "");

                        DateTimeOffset date_time = Parse_Date_Time((message.Object.date).ToString());
                        MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                        {
                            UserID = message.Object.id,
                            UserName = message.Object.name,
                            Message = message.Object.message,
                            Self_Message = message.Object.id == ID,
                            UserImage = Properties.Settings.Default.User_Profile,
                            date = date_time.ToString("MMM dd, yyyy, hh:mm tt"),
                            Name = get_Key,
                            pin = message.Object.pin,
                            type = message.Object.type
                        };
                        lock (Live_LOCK)
                        {
                            Message_List.Add(Msg_info);
                            LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                            LiveMessageSettingTimer.Start();
                        }

                        Increase_Chat_Unread_Count();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Called from stream threads, so it reads the chat panel's visibility through the
        /// dispatcher. When the chat tab is not open it shows "New" and makes the chat badge the
        /// one Notification_Timer blinks.
        /// </summary>
        private void Increase_Chat_Unread_Count()
        {
            if (base.Dispatcher.Invoke(() => Chat_Holder_Scroll.Visibility) != Visibility.Visible)
            {
                base.Dispatcher.Invoke(() =>
                {
                    Chat_Unread_Text.Text = "New";
                    Chat_Unread.Visibility = Visibility.Visible;
                    NotificationType = "Chat";
                    Notification_Timer.Start();
                });
            }
        }
        /// <summary>
        /// Stopping Notification_Timer halts blinking for whichever badge NotificationType names,
        /// not only the chat badge.
        /// </summary>
        private void Reset_Chat_Unread_Count()
        {
            base.Dispatcher.Invoke(() =>
            {
                Chat_Unread.Visibility = Visibility.Collapsed;
                Notification_Timer.Stop();
            });
        }

        /// <summary>
        /// Same pattern as the chat badge, keyed on the poll panel being hidden.
        /// </summary>
        private void Increase_Poll_Unread_Count()
        {
            if (base.Dispatcher.Invoke(() => Poll_Holder_Scroll.Visibility) != Visibility.Visible)
            {
                base.Dispatcher.Invoke(() =>
                {
                    NotificationType = "Poll";
                    Poll_Unread.Visibility = Visibility.Visible;
                    Notification_Timer.Start();
                });
            }
        }
        private void Reset_Poll_Unread_Count()
        {
            base.Dispatcher.Invoke(() =>
            {
                Poll_Unread.Visibility = Visibility.Collapsed;
                Notification_Timer.Stop();
            });
        }
        /// <summary>
        /// Same pattern, keyed on the Q&amp;A panel being hidden.
        /// </summary>
        private void Increase_Upvotes_Unread_Count()
        {
            if (base.Dispatcher.Invoke(() => Qns_Holder_Scroll.Visibility) != Visibility.Visible)
            {
                base.Dispatcher.Invoke(() =>
                {
                    NotificationType = "Upvotes";
                    Upvotes_Unread.Visibility = Visibility.Visible;
                    Notification_Timer.Start();
                });
            }
        }
        private void Reset_Upvotes_Unread_Count()
        {
            base.Dispatcher.Invoke(() =>
            {
                Upvotes_Unread.Visibility = Visibility.Collapsed;
                Notification_Timer.Stop();
            });
        }

        /// <summary>
        /// Blinks the badge named by NotificationType. Each tick flips its visibility and sets the
        /// next interval: 500 ms after hiding, 1000 ms after showing. Starting at 0.5 s with the
        /// badge shown, it hides at 0.5 s, shows at 1.0 s and hides at 2.0 s, so in each cycle it
        /// is shown for 1 s and hidden for 0.5 s.
        /// </summary>
        private void Notification_Timer_Tick(object? sender, EventArgs e)
        {
            switch (NotificationType)
            {
                case "Chat":

                    if (Chat_Unread.Visibility == Visibility.Visible)
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(500);
                        Chat_Unread.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(1000);
                        Chat_Unread.Visibility = Visibility.Visible;
                    }
                    break;

                case "Poll":
                    if (Poll_Unread.Visibility == Visibility.Visible)
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(500);
                        Poll_Unread.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(1000);
                        Poll_Unread.Visibility = Visibility.Visible;
                    }
                    break;
                case "Upvotes":
                    if (Upvotes_Unread.Visibility == Visibility.Visible)
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(500);
                        Upvotes_Unread.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        Notification_Timer.Interval = TimeSpan.FromMilliseconds(1000);
                        Upvotes_Unread.Visibility = Visibility.Visible;
                    }
                    break;

            }
        }

        /// <summary>
        /// Reads the whole Poll node, finds the record whose key equals the message's firebase_id
        /// and merges it into Poll_List. An active message ("1") updates the stored poll's counts,
        /// options, question, deadline and result flag, or inserts it at the front. Any other
        /// is_active marks it status "2", which the redraw skips. If no record matches, nothing
        /// changes but a redraw is still scheduled.
        /// </summary>
        private async Task Setting_Poll_From_Poll_Message(FirebaseObject<MessageToSend> message)
        {
            firebase_database_poll_data = await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).OnceAsync<Poll_Data>();
            var poll = firebase_database_poll_data.Where(Poll => Poll.Key == message.Object.firebase_id).FirstOrDefault();
            // Under Poll_LOCK, as the poll list is drawn from it on the UI thread.
            lock (Poll_LOCK)
            {
                if (poll != null)
                {
                    if (message.Object.is_active == "1")
                    {
                        if (Poll_List.Any(x => x.id == poll.Object.id))
                        {
                            var old_Poll = Poll_List.Where(x => x.id == poll.Object.id).FirstOrDefault();
                            old_Poll.attempt_1 = poll.Object.attempt_1;
                            old_Poll.attempt_2 = poll.Object.attempt_2;
                            old_Poll.attempt_3 = poll.Object.attempt_3;
                            old_Poll.attempt_4 = poll.Object.attempt_4;
                            old_Poll.option_1 = poll.Object.option_1;
                            old_Poll.option_2 = poll.Object.option_2;
                            old_Poll.option_3 = poll.Object.option_3;
                            old_Poll.option_4 = poll.Object.option_4;
                            old_Poll.question = poll.Object.question;
                            old_Poll.valid_till = poll.Object.valid_till;
                            old_Poll.disable_result = poll.Object.disable_result;
                            // A blank status counts as "1", so only an explicit "2" hides the
                            // poll.
                            old_Poll.status = string.IsNullOrWhiteSpace(poll.Object.status) ? "1" : poll.Object.status;
                        }
                        else
                        {
                            var temp = poll.Object;
                            // firebase_key is filled from the message because the submit path
                            // writes to Poll_Node/firebase_key.
                            temp.firebase_key = message.Object.firebase_id;
                            Poll_List.Insert(0, temp);
                        }
                    }
                    else
                    {
                        if (Poll_List.Any(x => x.id == poll.Object.id))
                        {
                            var old_Poll = Poll_List.Where(x => x.id == poll.Object.id).FirstOrDefault();
                            old_Poll.status = "2";
                        }
                        else
                        {
                            // An inactive poll that is not yet listed is inserted as stored, with
                            // whatever status its record holds.
                            Poll_List.Insert(0, poll.Object);
                        }
                    }
                }
            }
            // Pushes the poll redraw back by one more 1 s tick while polls keep arriving, up to
            // two ahead of PollTimerTom.
            PollTimerJerry += PollTimerJerry - PollTimerTom < 2 ? 1 : 0;
            if (!PollSettingTimer.IsEnabled)
            {
                PollSettingTimer.Start();
            }
        }
        /// <summary>
        /// Adds one poll card to Poll_Holder, numbered by index. A poll counts as attempted when
        /// my_answer is set and is not "0". poll.delay is a Unix time in seconds before which the
        /// poll stays hidden.
        /// </summary>
        private void Add_Poll(int index, Poll_Data poll)
        {
            bool Attempted = false;
            if (!string.IsNullOrWhiteSpace(poll.my_answer) && poll.my_answer != "0")
                Attempted = true;

            // Example: a delay 100 s ahead of now gives a positive span, so the card is skipped on
            // this pass and a redraw is scheduled for when the delay ends.
            var delay = DateTimeOffset.FromUnixTimeSeconds(poll.delay).UtcDateTime - DateTime.UtcNow;
            var delaySeconds = delay.TotalSeconds;

            if (delaySeconds > 0)
            {
                // Shown once its delay has passed, when the poll list is drawn again; the UI thread
                // is not held meanwhile.
                Task.Delay(delay).ContinueWith(t => Dispatcher.BeginInvoke(new Action(() => PollSettingTimer.Start())));
                return;
            }
            // Each card drawn raises the poll badge unless the poll tab is open, so every redraw
            // can raise it again.
            Increase_Poll_Unread_Count();
            // valid_till must parse as a long. answer "0" is passed as a flag, and the poll's key
            // and video id go with it for result and leaderboard requests.
            Poll_Displayer poll_displayer = new Poll_Displayer(index, long.Parse(poll.valid_till), Attempted, poll.disable_result == "1", poll.answer == "0",poll.firebase_key,poll.video_id);
            poll_displayer.Take_Poll_Click += Poll_Data_Displayer_Take_Poll_Click;
            poll_displayer.Poll_Time_Expired += Poll_Data_Displayer_Poll_Time_Expired;
            poll_displayer.Show_Result_Click += Poll_Data_Displayer_Show_Result_ClickAsync;
            poll_displayer.LeaderBoardClick += Poll_Data_Displayer_LeaderBoardClick;
            // Tag carries the Poll_Data that the take-poll, result and expiry handlers read back.
            poll_displayer.Tag = poll;
            Poll_Holder.Children.Add(poll_displayer);
            Poll_Holder_Scroll.ScrollToVerticalOffset(0);
        }


        /// <summary>
        /// The sender is the poll id string, not a control. Firebase mode asks API_Manager for the
        /// board. Otherwise the id is split on "_" into poll id and video id, so "41_7" gives poll
        /// 41 and video 7, and GET_LEADERBOARD goes to the poll service. Either way a board with
        /// more than 3 entries is shown in the overlay, and 3 or fewer shows a message.
        /// </summary>
        private async void Poll_Data_Displayer_LeaderBoardClick(object sender, EventArgs e)
        {
            try
            {
                string pollId = (sender as string);
                if (livechatdata.is_firebase == "1")
                {
                    API_Response response = API_Manager.GetLeaderboard(pollId);
                    if (response.status)
                    {
                        if (response.data != null)
                        {
                            var data = JsonConvert.DeserializeObject<List<leadData>>(response.data.ToString());
                            if (data.Count > 3)
                            {
                                var leader_dashboard = new Leader_dashboard_xmpp(data);
                                leader_dashboard.close_click += Lead_close_click;
                                Take_Poll_And_Result_Holder.Children.Clear();
                                Take_Poll_And_Result_Holder.Children.Add(leader_dashboard);
                                Take_Poll_And_Result_Holder.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(response.message + "Error116");
                                });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(response.message + "Error117");
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(response.message + "Error118");
                        });
                    }
                }
                else
                {
                    var pollidarr = pollId.Split('_');
                    PollUpdate msg = new PollUpdate();
                    msg.type = "GET_LEADERBOARD";
                    msg.poll_id = pollidarr[0];
                    msg.video_id = pollidarr[1];
                    string response = await SendPollUpdateAsync(msg);
                    if (response != null)
                    {
                        var data = JsonConvert.DeserializeObject<websocket_Poll_Data_Leader>(response);
                        if (data.data != null)
                        {
                            var res1 = data.data;

                            if (res1.Count > 3)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var leader_dashboard_xmpp = new Leader_dashboard_xmpp(res1);
                                    leader_dashboard_xmpp.close_click += Lead_close_click;
                                    Take_Poll_And_Result_Holder.Children.Clear();
                                    Take_Poll_And_Result_Holder.Children.Add(leader_dashboard_xmpp);
                                    Take_Poll_And_Result_Holder.Visibility = Visibility.Visible;
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show("LeaderBoard Not Generated");
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(ex.Message +"Error119");
                });
            }
        }

        private void Lead_close_click(object sender, EventArgs e)
        {
            Take_Poll_And_Result_Holder.Children.Clear();
            Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
        }

        private void Poll_Data_Displayer_xmpp_OperationCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Copies the submitted fields into a new Poll_SubmitData and writes it under the poll's
        /// users node for this user, replacing any earlier entry.
        /// </summary>
        private async void Poll_Data_Displayer_xmpp_checkbox_click(object sender, EventArgs e)
        {
            var poll = sender as Poll_SubmitData;
            Poll_SubmitData poll_data = new Poll_SubmitData
            {
                Name = poll.Name,
                Answer = poll.Answer,
                TimeLeft = poll.TimeLeft,
                Id = poll.Id
            };
            await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).Child(poll.key).Child("users").Child(App.User_ID).PutAsync(poll_data);
        }

        /// <summary>
        /// Opens the result card for a poll card. Firebase mode re-reads the Poll node for fresh
        /// counts. A poll with answer "0" is shown from the stored record with my_answer "0";
        /// otherwise the counts are copied onto the Poll_List entry so the user's own answer is
        /// kept. Other modes ask the poll service with GET_POLL and draw its reply. On error a
        /// message is shown and focus is not handed back.
        /// </summary>
        private async void Poll_Data_Displayer_Show_Result_ClickAsync(object sender, EventArgs e)
        {
            try
            {
                if (sender is Poll_Displayer)
                {
                    Current_Poll_Displayer = sender as Poll_Displayer;
                    Poll_Data Poll_Data_Getter = (Current_Poll_Displayer.Tag as Poll_Data);
                    if (livechatdata.is_firebase == "1")
                    {
                        if (Poll_Data_Getter.answer == "0")
                        {
                            // Waits synchronously for the read through .Result before going on.
                            firebase_database_poll_data = Task.Run(async () => await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).OnceAsync<Poll_Data>()).Result;
                            var temp = firebase_database_poll_data.Where(Poll => Poll.Object.id == Poll_Data_Getter.id).FirstOrDefault().Object;
                            temp.my_answer = "0";
                            Poll_Data_Getter = temp;
                        }
                        else
                        {
                            firebase_database_poll_data = Task.Run(async () => await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).OnceAsync<Poll_Data>()).Result;
                            var temp = firebase_database_poll_data.Where(Poll => Poll.Object.id == Poll_Data_Getter.id).FirstOrDefault().Object;
                            Poll_Data_Getter = Poll_List.Where(x => x.id == Poll_Data_Getter.id).FirstOrDefault();
                            Poll_Data_Getter.attempt_1 = temp.attempt_1;
                            Poll_Data_Getter.attempt_2 = temp.attempt_2;
                            Poll_Data_Getter.attempt_3 = temp.attempt_3;
                            Poll_Data_Getter.attempt_4 = temp.attempt_4;
                        }

                        // Blank counts become "0", so the int.Parse calls below accept them.
                        Poll_Data_Getter.attempt_1 = string.IsNullOrWhiteSpace(Poll_Data_Getter.attempt_1) ? "0" : Poll_Data_Getter.attempt_1;
                        Poll_Data_Getter.attempt_2 = string.IsNullOrWhiteSpace(Poll_Data_Getter.attempt_2) ? "0" : Poll_Data_Getter.attempt_2;
                        Poll_Data_Getter.attempt_3 = string.IsNullOrWhiteSpace(Poll_Data_Getter.attempt_3) ? "0" : Poll_Data_Getter.attempt_3;
                        Poll_Data_Getter.attempt_4 = string.IsNullOrWhiteSpace(Poll_Data_Getter.attempt_4) ? "0" : Poll_Data_Getter.attempt_4;

                        Poll_Data pollData = Poll_Data_Getter;


                        int attempt1 = int.Parse(pollData.attempt_1);
                        int attempt2 = int.Parse(pollData.attempt_2);
                        int attempt3 = int.Parse(pollData.attempt_3);
                        int attempt4 = int.Parse(pollData.attempt_4);
                        int totalAttempts = attempt1 + attempt2 + attempt3 + attempt4;

                        Poll_Result_Displayer Result_Displayer = new Poll_Result_Displayer("Quiz",
                                                                          pollData.question,
                                                                          pollData.option_1,
                                                                          pollData.option_2,
                                                                          pollData.option_3,
                                                                          pollData.option_4,
                                          totalAttempts == 0 ? 0 : (attempt1 * 100) / totalAttempts,
                                          totalAttempts == 0 ? 0 : (attempt2 * 100) / totalAttempts,
                                          totalAttempts == 0 ? 0 : (attempt3 * 100) / totalAttempts,
                                          totalAttempts == 0 ? 0 : (attempt4 * 100) / totalAttempts,
                                                                          int.Parse(pollData.answer),
                                                                          int.Parse(string.IsNullOrWhiteSpace(Poll_Data_Getter.my_answer) ? "0" : Poll_Data_Getter.my_answer));
                        Result_Displayer.Close_Click += Poll_result_displayer_Close_Click;
                        Result_Displayer.Tag = pollData;

                        Take_Poll_And_Result_Holder.Children.Clear();
                        Take_Poll_And_Result_Holder.Children.Add(Result_Displayer);
                        Take_Poll_And_Result_Holder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        PollUpdate pollUpdate = new PollUpdate();
                        pollUpdate.type = "GET_POLL";
                        pollUpdate.poll_id = Poll_Data_Getter.firebase_key;
                        pollUpdate.user_id = App.User_ID;
                        pollUpdate.video_id = Poll_Data_Getter.video_id;

                        // A failed request returns an error sentence, so deserializing it throws
                        // and the catch shows the message.
                        var data = JsonConvert.DeserializeObject<websocket_Poll_Data>(await SendPollUpdateAsync(pollUpdate));
                        if (data.data != null)
                        {

                            var root = data.data;
                            if (root != null)
                            {
                                var pollData = root.message;
                                DisplayResultFromWebSocket(pollData);
                            }

                        }


                    }



                }
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() => { MessageBox.Show(ex.Message +"Error120"); });
                return;
            }
            Focus_On_Parent_Main_Window();
        }

        private void Poll_result_displayer_Close_Click(object sender, EventArgs e)
        {
            Take_Poll_And_Result_Holder.Children.Clear();
            Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Closes the take-poll overlay only when it shows the poll whose card just expired. A
        /// result card, or another poll's overlay, stays open.
        /// </summary>
        private void Poll_Data_Displayer_Poll_Time_Expired(object sender, EventArgs e)
        {
            if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
            {
                if (sender is Poll_Displayer)
                {
                    var Poll_Data_Getter = (sender as Poll_Displayer).Tag as Poll_Data;
                    if (Take_Poll_And_Result_Holder.Children[0] is Take_Poll_Displayer)
                    {
                        var pollInfo = ((Take_Poll_And_Result_Holder.Children[0] as Take_Poll_Displayer).Tag as Poll_Data);
                        if (Poll_Data_Getter.id == pollInfo.id)
                        {
                            Take_Poll_And_Result_Holder.Children.Clear();
                            Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Opens the answer overlay for the clicked card, passing the card's Expire_Time and
        /// Exact_Time. The overlay's Tag keeps the Poll_Data so that submit and expiry handling can
        /// find the poll.
        /// </summary>
        private void Poll_Data_Displayer_Take_Poll_Click(object sender, EventArgs e)
        {
            if (sender is Poll_Displayer)
            {
                Current_Poll_Displayer = sender as Poll_Displayer;
                Poll_Data Poll_Data_Getter = (Current_Poll_Displayer.Tag as Poll_Data);

                Take_Poll_Displayer Take_Poll = new Take_Poll_Displayer("Quiz", Poll_Data_Getter.question, Poll_Data_Getter.option_1, Poll_Data_Getter.option_2, Poll_Data_Getter.option_3, Poll_Data_Getter.option_4, Current_Poll_Displayer.Expire_Time, Current_Poll_Displayer.Exact_Time);
                Take_Poll.Cancel_Click += Take_Poll_Displayer_Cancel_Click;
                Take_Poll.Submit_Click += Take_Poll_Displayer_Submit_Click;
                Take_Poll.Tag = Poll_Data_Getter;

                Take_Poll_And_Result_Holder.Children.Clear();
                Take_Poll_And_Result_Holder.Children.Add(Take_Poll);
                Take_Poll_And_Result_Holder.Visibility = Visibility.Visible;
                Focus_On_Parent_Main_Window();
            }
        }

        /// <summary>
        /// Records the chosen option. Firebase mode writes the user's entry only for a correct
        /// answer on a poll whose answer is set (not "0"), then starts the count increment without
        /// awaiting it. Other modes post UPDATE_POLL with the answer and time left to the poll
        /// service. my_answer is then stored on the Poll_List entry and the list is redrawn, which
        /// shows the card as attempted.
        /// </summary>
        private async void Take_Poll_Displayer_Submit_Click(object sender, EventArgs e)
        {
            if (sender is Take_Poll_Displayer)
            {
                var take_poll = sender as Take_Poll_Displayer;
                var answer = take_poll.Selected_Option;
                Poll_Data poll_data = (take_poll.Tag as Poll_Data);

                if (livechatdata.is_firebase == "1")
                {

                    Poll_SubmitData1 pollSubmit = new Poll_SubmitData1();

                    pollSubmit.answer = answer.ToString();
                    pollSubmit.name = App.User_Name;
                    pollSubmit.id = App.User_ID;
                    pollSubmit.timeleft = take_poll.Expire_Time.ToString();
                    // Example: answer 3 on a poll whose answer is "3" writes the entry. Answer 2
                    // on that poll, or any answer on a poll with answer "0", writes none.
                    if (answer == int.Parse(poll_data.answer) && poll_data.answer != "0")
                    {
                        await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).Child(poll_data.firebase_key).Child("users").Child(App.User_ID).PutAsync(pollSubmit);
                    }
                    var pollNode = Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Poll_Node).Child(poll_data.firebase_key);
                    setPollCountAsync(pollNode, answer, poll_data.firebase_key);

                }
                else
                {
                    PollUpdate pollUpdate = new PollUpdate();
                    pollUpdate.type = "UPDATE_POLL";
                    pollUpdate.timeleft = take_poll.Expire_Time.ToString();
                    pollUpdate.attempted = answer.ToString();
                    pollUpdate.user_id = App.User_ID;
                    pollUpdate.name = App.User_Name;
                    pollUpdate.poll_id = poll_data.firebase_key;
                    pollUpdate.video_id = poll_data.video_id;
                    await SendPollUpdateAsync(pollUpdate);
                }

                // Matched by id, so the entry must still be in Poll_List.
                var newData = Poll_List.Where(x => x.id == poll_data.id).FirstOrDefault();
                newData.my_answer = answer.ToString();
                PollSettingTimer.Start();
            }
            Take_Poll_And_Result_Holder.Children.Clear();
            Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Posts the update as JSON to the poll service's /managePoll and returns the body. A
        /// non-success status or a network failure returns "Error: ..." text instead of throwing,
        /// so callers that parse JSON get a parse failure.
        /// </summary>
        public async Task<string> SendPollUpdateAsync(PollUpdate pollUpdate)
        {
            string url = livechatdata.pollSocketUrl + "/managePoll";
            var jsonContent = new StringContent(JsonConvert.SerializeObject(pollUpdate), Encoding.UTF8, "application/json");
            try
            {
                var response = await httpClient.PostAsync(url, jsonContent);
                response.EnsureSuccessStatusCode();
                var responseBody = await response.Content.ReadAsStringAsync();

                return responseBody;
            }
            catch (HttpRequestException e)
            {
                return ($"Error: {e.Message}");
            }
        }
        /// <summary>
        /// Reads the poll record, adds 1 to the chosen option's count and writes back only that
        /// child. Example: option 2 with attempt_2 "7" writes "8" to attempt_2. Options outside 1
        /// to 4 write nothing, and parse or network failures are swallowed.
        /// </summary>
        private async Task setPollCountAsync(ChildQuery pollNode, int option, string key)
        {
            try
            {
                var poll = await pollNode.OnceSingleAsync<Poll_Data>();
                switch (option)
                {
                    case 1:
                        poll.attempt_1 = (int.Parse(poll.attempt_1) + 1).ToString();
                        await pollNode.Child("attempt_" + option).PutAsync(poll.attempt_1);
                        break;

                    case 2:
                        poll.attempt_2 = (int.Parse(poll.attempt_2) + 1).ToString();
                        await pollNode.Child("attempt_" + option).PutAsync(poll.attempt_2);
                        break;

                    case 3:
                        poll.attempt_3 = (int.Parse(poll.attempt_3) + 1).ToString();
                        await pollNode.Child("attempt_" + option).PutAsync(poll.attempt_3);
                        break;

                    case 4:
                        poll.attempt_4 = (int.Parse(poll.attempt_4) + 1).ToString();
                        await pollNode.Child("attempt_" + option).PutAsync(poll.attempt_4);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void Take_Poll_Displayer_Cancel_Click(object sender, EventArgs e)
        {
            Take_Poll_And_Result_Holder.Children.Clear();
            Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Turns a stored date into a DateTimeOffset. A whole number is read as Unix milliseconds
        /// and moved forward 5 h 30 min, undoing the shift applied when messages are sent. Other
        /// text is tried against fixed month-day-year patterns, with or without a comma after the
        /// year and with ":" or "." between hour and minute, then against a general parse. If all
        /// fail, the current server time is returned.
        /// </summary>
        private DateTimeOffset Parse_Date_Time(string Date_Time)
        {
            CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;
            if (Int64.TryParse(Date_Time, out var result))
            {
                var dateTime = DateTimeOffset.FromUnixTimeMilliseconds(result).AddHours(5).AddMinutes(30);
                return dateTime;
            }

            // Single-letter d, h and m also accept two digits, so this pattern reads back the "MMM
            // dd, yyyy, hh:mm tt" text the message builders produce. LiveMessageSettingTimer_Tick
            // relies on this to sort messages.
            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d, yyyy, h:m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out var date_time))
            {
                return date_time;
            }
            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d, yyyy, h.m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out date_time))
            {
                return date_time;
            }
            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d, yyyy h:m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out date_time))
            {
                return date_time;
            }
            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d, yyyy h.m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out date_time))
            {
                return date_time;
            }
            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d,yyyy h:m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out date_time))
            {
                return date_time;
            }

            if (DateTimeOffset.TryParseExact(Date_Time,
                       "MMM d,yyyy h.m tt",
                       provider,
                       System.Globalization.DateTimeStyles.None, out date_time))
            {
                return date_time;
            }

            // The general parse follows the current culture, unlike the exact patterns above.
            if (DateTimeOffset.TryParse(Date_Time, out date_time))
            {
                return date_time;
            }

            // Unreadable or empty text, such as the blank date setMessageForNextToppers stores,
            // sorts as the current server time.
            return App.Server_Time;
        }

        /// <summary>
        /// Sets Is_Typing until the next key-up. Ctrl+C and Ctrl+V are swallowed, so the keyboard
        /// cannot copy from or paste into the composer. Enter sends.
        /// </summary>
        private void Message_Composer_PreviewKeyDown(object? sender, KeyEventArgs e)
        {
            Is_Typing = true;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Key == Key.C || e.Key == Key.V)
                {
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Enter)
            {
                if (string.IsNullOrEmpty(Message_Composer.Text.Trim()))
                {
                  Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("Please enter your query first");
                    });
                    return;
                }
                // For the app ids listed, a send while the cooldown is idle starts the 30 s
                // cooldown and sends at once, and e.Handled keeps Enter out of the text box. While
                // the cooldown runs, control falls to Send_Message, which sends only once
                // timeRemaining is 0.
                if (App.clientdetails.appid == "540" || App.clientdetails.appid == "493")
                {
                    if (!messageDelayTimer.IsEnabled)
                    {
                        e.Handled = true;
                        Send_Btn_timer.Visibility = Visibility.Visible;
                        Message_Composer.IsEnabled = false;
                        Chat_Holder_Scroll.Focus();
                        Send_Btn.IsEnabled = false;
                        new_message = true;
                        timeRemaining = 30;
                        send_bt_timer.Content = "wait for " + timeRemaining.ToString() + (" sec");
                        messageDelayTimer.Start();

                        var Message_To_Send = Message_Composer.Text;
                        Message_Sending_Worker.RunWorkerAsync(Message_To_Send);
                        Message_Composer.Text = "";
                        return;
                    }
                }
                // Other apps go straight to Send_Message. Their timeRemaining stays 0, so each
                // Enter sends.
                Send_Message();
            }
        }

        private void Message_Composer_PreviewKeyUp(object? sender, KeyEventArgs e)
        {
            Is_Typing = false;
        }

        /// <summary>
        /// Queues a Firebase message for the app ids routed here by Load_Subscribe_Chat. date stays
        /// empty and the raw Unix time goes to dateAgo for the displayer. With an empty date,
        /// Parse_Date_Time returns server time for every such entry, so the stable sort keeps them
        /// in arrival order. It uses addOrUpdateList, so the buffer is trimmed.
        /// </summary>
        private void setMessageForNextToppers(FirebaseObject<MessageToSend> message)
        {
            try
            {
                var get_Key = message.Key.Substring(1);
                var date_time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                var existDateTime = message.Object.date;
                long timeDifferenceMillis = date_time - existDateTime;
                string timeSinceMessage = FormatTimeAgo(timeDifferenceMillis);
                MessageDisplayerInfo Msg_info = new MessageDisplayerInfo
                {
                    UserID = message.Object.id,
                    UserName = message.Object.name,
                    Message = message.Object.message,
                    Self_Message = message.Object.id == ID,
                    UserImage = Properties.Settings.Default.User_Profile,
                    date = "",
                    dateAgo = message.Object.date,
                    Name = get_Key,
                    pin = message.Object.id == ID ? message.Object.pin : "0",
                    type = message.Object.type
                };

                lock (Live_LOCK)
                {
                    addOrUpdateList(Msg_info);
                    LiveTimerJerry += LiveTimerJerry - LiveTimerTom < 2 ? 1 : 0;
                    LiveMessageSettingTimer.Start();
                }

                Increase_Chat_Unread_Count();
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                });
            }
        }

        /// <summary>
        /// Once the list holds more than 100 entries, the oldest is dropped before each add, so it
        /// levels off at 101: at 101 entries one is removed and one added.
        /// </summary>
        private void addOrUpdateList(MessageDisplayerInfo MessageInfo)
        {
            if (Message_List.Count > 100)
            {
                Message_List.RemoveAt(0);
            }
            Message_List.Add(MessageInfo);
        }
        /// <summary>
        /// Picks the largest unit under its limit and truncates. 59,999 ms gives "59 sec ago",
        /// 3,600,000 ms gives "1 hour ago", and 90,000,000 ms (25 h) gives "1 day ago".
        /// </summary>
        static string FormatTimeAgo(long timeDifferenceMillis)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(timeDifferenceMillis);

            if (timeSpan.TotalSeconds < 60)
                return $"{(int)timeSpan.TotalSeconds} sec ago";
            else if (timeSpan.TotalMinutes < 60)
                return $"{(int)timeSpan.TotalMinutes} min ago";
            else if (timeSpan.TotalHours < 24)
                return $"{(int)timeSpan.TotalHours} hour ago";
            else
                return $"{(int)timeSpan.TotalDays} day ago";
        }

        /// <summary>
        /// Shared by the send button and Enter. It repeats the cooldown start for the listed apps,
        /// then sends directly only when no count is left.
        /// </summary>
        private void Send_Message()
        {
            if (string.IsNullOrWhiteSpace(Message_Composer.Text.Trim()))
            {
                MessageBox.Show("Please enter your query first");
                return;
            }
            if (App.clientdetails.appid == "540" || App.clientdetails.appid == "493")
            {
                if (!messageDelayTimer.IsEnabled)
                {
                    Send_Btn_timer.Visibility = Visibility.Visible;
                    Send_Btn.IsEnabled = false;
                    Message_Composer.IsEnabled = false;
                    new_message = true;

                    Chat_Holder_Scroll.Focus();

                    timeRemaining = 30;
                    send_bt_timer.Content = "wait for " + timeRemaining.ToString() + (" sec");
                    messageDelayTimer.Start();

                    var Message_To_Send = Message_Composer.Text;
                    Message_Sending_Worker.RunWorkerAsync(Message_To_Send);
                    Message_Composer.Text = "";
                    return;
                }
            }
            if (timeRemaining == 0)
            {
                var Message_To_Send = Message_Composer.Text;
                Message_Sending_Worker.RunWorkerAsync(Message_To_Send);
                Message_Composer.Text = "";
            }
        }

        /// <summary>
        /// Runs every second while the cooldown is on. Each tick shows the count, with a leading
        /// zero below 10, and then lowers it; the tick that finds 0 turns sending back on. Trace
        /// from a send: the first tick shows "wait for 30 sec", the one at 9 shows "wait for 09
        /// sec", the last count shown is 01, and the 31st tick finds 0 and ends the cooldown.
        /// </summary>
        private void MessageDelayTimer_Tick(object? sender, EventArgs e)
        {
            if (timeRemaining == 0)
            {
                // If new_message is still set when the count is 0, the count restarts at 29 with a
                // bare number instead of ending.
                if (new_message)
                {
                    timeRemaining = 30;
                    timeRemaining--;
                    send_bt_timer.Content = (timeRemaining.ToString());
                    return;
                }
                else
                {
                    Send_Btn.IsEnabled = true;
                    Message_Composer.IsEnabled = true;
                    messageDelayTimer.Stop();
                    Send_Btn_timer.Visibility = Visibility.Collapsed;
                    Send_Btn.Visibility = Visibility.Visible;
                    return;
                }
            }
            if (timeRemaining < 10)
            {
                send_bt_timer.Content = "wait for 0" + timeRemaining.ToString() + (" sec");
            }
            else
            {
                send_bt_timer.Content = "wait for " + timeRemaining.ToString() + (" sec");
            }
            new_message = false;
            timeRemaining--;
        }

        private void Send_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Send_Message();
        }

        /// <summary>
        /// Loads the video's session data through API_Manager, which answers synchronously. It
        /// stores the poll, PDF, index and bookmark lists, the live chat settings and the
        /// private-chat users. A video_status of "2" raises End_session and skips the rest.
        /// Failures are swallowed, leaving the earlier values in place.
        /// </summary>
        private async Task Get_Poll_Data_From_Server(bool Refresh_UI = false)
        {
            try
            {
                var Respo = API_Manager.Get_Poll(Video_Id);
                if (Respo.status)
                {
                    Get_Video_Data Poll_Data = ((Get_Video_Data)Respo.data);
                    Poll_List = Poll_Data.poll;
                    PDF_List = Poll_Data.pdf;
                    Index_List = Poll_Data.index;
                    Bookmark_List = Poll_Data.bookmark;
                    livechatdata = Poll_Data.live_chat;
                    p_chat_user = Poll_Data.video.p_chat_user;
                    if (livechatdata.video_status == "2" && livechatdata.video_status != null)
                    {
                        if (End_session != null)
                        {
                            End_session(this, null);
                        }
                        return;
                    }

                    // The room scope starts from the video's extra_params. Streams and broker
                    // messages may change it later.
                    if (Poll_Data.video.extra_params.public_chat == "1")
                    {
                        public_chat = true;
                    }
                    else
                    {
                        public_chat = false;
                    }

                    // Reversed once here; later arrivals go in at index 0 of the reversed list.
                    Poll_List.Reverse();
                    if (PDF_List?.Count() > 0)
                    {
                        // The resources column is widened only when PDFs exist.
                        Resources_Grid_Col.Width = new GridLength(1, GridUnitType.Star);
                        Display_Resources_In_UI();
                    }
                    if (Index_List?.Count() > 0)
                    {
                        Display_Index_Bookmark_In_UI();
                    }
                    else
                    {
                        // With no index entries, a video that is not live hides the chat column
                        // entirely.
                        if (!Is_Live_Video)
                        {
                            Chat_Grid_Col.Width = new GridLength(0);
                        }
                    }
                    if (Bookmark_List?.Count() > 0)
                    {
                        Display_Bookmark_In_UI();
                    }
                    // A redraw is started only when asked for and none is pending.
                    if (!PollSettingTimer.IsEnabled && Refresh_UI)
                    {
                        PollSettingTimer.Start();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Display_Bookmark_In_UI()
        {
            // Cleared first, so calling it again rebuilds the list without duplicates.
            Bookmark_Holder.Children.Clear();
            foreach (var x in Bookmark_List)
            {
                Bookmark_Displayer bookmark_displayer = new Bookmark_Displayer(x.time, x.info);
                bookmark_displayer.Tag = x;
                bookmark_displayer.Margin = new Thickness(5, 10, 5, 0);
                bookmark_displayer.MouseDown += Bookmark_Displayer_MouseDown;
                bookmark_displayer.Delete_Bookmark += Bookmark_Displayer_Delete_Bookmark;
                Bookmark_Holder.Children.Add(bookmark_displayer);
            }
        }

        public long Seek_Milliseconds = 0;

        /// <summary>
        /// Reads "h:m:s" into milliseconds. For example, "01:02:03" is 3600 + 120 + 3 = 3723 s,
        /// returned as 3,723,000. Fewer than three parts, or parts that are not numbers, throw.
        /// </summary>
        private long Parse_Seek_Time_To_Milliseconds(string Time)
        {
            string[] Seek_Time_Spited = Time.Split(':');
            long Seek_Time_Hours = long.Parse(Seek_Time_Spited[0]);
            long Seek_Time_Minutes = long.Parse(Seek_Time_Spited[1]);
            long Seek_Time_Seconds = long.Parse(Seek_Time_Spited[2]);
            long takeTotalSecond = (Seek_Time_Hours * 3600) + (Seek_Time_Minutes * 60) + Seek_Time_Seconds;
            return takeTotalSecond * 1000;
        }

        public event EventHandler Seek_To_Time;

        /// <summary>
        /// Stores the seek target in the public Seek_Milliseconds, then raises Seek_To_Time with
        /// the displayer as sender, so a listener can read the new value. If the Tag is not a
        /// Bookmark, the event still fires with the previous value.
        /// </summary>
        private void Bookmark_Displayer_MouseDown(object? sender, MouseButtonEventArgs e)
        {
            if (sender is Bookmark_Displayer)
            {
                Bookmark? Bookmark_Data = (sender as Bookmark_Displayer).Tag as Bookmark;
                if (Bookmark_Data != null)
                {
                    Seek_Milliseconds = Parse_Seek_Time_To_Milliseconds(Bookmark_Data.time);
                }
            }
            if (Seek_To_Time != null)
            {
                Seek_To_Time(sender, e);
            }
        }

        private void Display_Index_Bookmark_In_UI()
        {
            Index_Holder.Children.Clear();
            foreach (var x in Index_List)
            {
                Index_Displayer index_displayer = new Index_Displayer(x.time, x.info);
                index_displayer.Tag = x;
                index_displayer.Margin = new Thickness(5, 10, 5, 0);
                index_displayer.MouseDown += Index_Displayer_MouseDown;
                Index_Holder.Children.Add(index_displayer);
            }
        }

        /// <summary>
        /// Same flow as a bookmark click, for index entries.
        /// </summary>
        private void Index_Displayer_MouseDown(object? sender, MouseButtonEventArgs e)
        {
            if (sender is Index_Displayer)
            {
                Poll_Index? Bookmark_Data = (sender as Index_Displayer).Tag as Poll_Index;
                if (Bookmark_Data != null)
                {
                    Seek_Milliseconds = Parse_Seek_Time_To_Milliseconds(Bookmark_Data.time);
                }
            }
            if (Seek_To_Time != null)
            {
                Seek_To_Time(sender, e);
            }
        }

        /// <summary>
        /// Each card gets a cache file path under LocalApplicationData\CacheData named from the
        /// PDF's id and title with a .png ending.
        /// </summary>
        private void Display_Resources_In_UI()
        {
            Resource_Holder.Children.Clear();
            foreach (var x in PDF_List)
            {
                string polderpath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CacheData\\" + x.id + "_" + x.pdf_title + ".png";
                Resource_Displayer resource_displayer = new Resource_Displayer(x.pdf_title, x.pdf_thumbnail, polderpath);
                resource_displayer.Tag = x;
                resource_displayer.Margin = new Thickness(5, 10, 5, 0);
                resource_displayer.MouseDown += Resource_Displayer_MouseDown;
                Resource_Holder.Children.Add(resource_displayer);
            }
        }

        public event EventHandler Resource_Clicked;

        public Poll_Pdf Current_Selected_PDF;

        /// <summary>
        /// Current_Selected_PDF is set before Resource_Clicked is raised. The event's sender is
        /// this control, so a listener reads the choice from that field.
        /// </summary>
        private void Resource_Displayer_MouseDown(object? sender, MouseButtonEventArgs e)
        {
            if (sender is Resource_Displayer)
            {
                Current_Selected_PDF = (sender as Resource_Displayer).Tag as Poll_Pdf;
            }
            if (Resource_Clicked != null)
            {
                Resource_Clicked(this, null);
            }
        }

        /// <summary>
        /// One 1 s tick of the poll delay. While PollTimerJerry leads, PollTimerTom catches up;
        /// once they meet, the timer stops and the poll list is rebuilt.
        /// </summary>
        private void PollSettingTimer_Tick(object? sender, EventArgs e)
        {
            if (PollTimerJerry > PollTimerTom)
            {
                PollTimerTom++;
            }
            else
            {
                base.Dispatcher.Invoke(() =>
                {
                    PollSettingTimer.Stop();
                    Add_Poll_List_To_Controller_Async();
                });
            }
        }

        /// <summary>
        /// Rebuilds Poll_Holder from Poll_List under Poll_LOCK, numbering cards from 1 and skipping
        /// status "2". The number is taken before Add_Poll checks the delay, so a card still
        /// waiting keeps its number: with three polls and the second delayed, the cards read 1 and
        /// 3.
        /// </summary>
        private async Task Add_Poll_List_To_Controller_Async()
        {
            Dispatcher.Invoke(() =>
            {
                lock (Poll_LOCK)
                {
                    int index = 0;
                    Poll_Holder.Children.Clear();
                    foreach (var x in Poll_List)
                    {
                        if (x.status != "2")
                        {
                            Add_Poll(++index, x);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// One 0.1 s tick of the chat delay. Once the counters meet, it sorts Message_List by its
        /// date text and draws the newest 50 entries, skipping any whose Name is already in
        /// Already_Added_Messages. Each new message becomes a displayer for its type inside a Grid
        /// in Chat_Holder, and a pinned one ("1") also gets a second copy in Pin_Holder.
        /// </summary>
        private void LiveMessageSettingTimer_Tick(object? sender, EventArgs e)
        {
            if (LiveTimerJerry > LiveTimerTom)
            {
                LiveTimerTom++;
            }
            else
            {
                try
                {
                    LiveMessageSettingTimer.Stop();

                    if (Message_List != null && Message_List.Count > 0)
                    {
                        lock (Live_LOCK)
                        {
                            // The sort key has minute precision. OrderBy is stable, so messages
                            // from the same minute stay in arrival order.
                            Message_List = Message_List.OrderBy(Sorting_Message => Parse_Date_Time(Sorting_Message.date)).ToList();
                        }
                        // Example: with 120 entries, indices 70 to 119 are drawn.
                        int count = Message_List.Count > 50 ? 50 : Message_List.Count;
                        for (int i = 0; i < count; i++)
                        {
                            var message = Message_List[Message_List.Count - count + i];
                            switch (message.type)
                            {
                                case "pdf":
                                    base.Dispatcher.Invoke(() =>
                                    {
                                        if (!Already_Added_Messages.Any(x => x == message.Name))
                                        {
                                            DocumentDisplayer messageDisplayer = new DocumentDisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                            messageDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                            messageDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                            messageDisplayer.PinClick += Message_PinClick;
                                            messageDisplayer.openpdffile += openpdf_file;
                                            // The menu button is shown when pins are enabled and
                                            // hidden when they are disabled, then hidden again for
                                            // other users' messages, so only one's own messages
                                            // can be pinned from here.
                                            if (App.isPinEnable == "1")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Visible;
                                            }
                                            if (App.isPinEnable == "0")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            if (!message.Self_Message)
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            Grid grid = new Grid();
                                            grid.Margin = new Thickness(0, 5, 0, 5);
                                            grid.Children.Add(messageDisplayer);
                                            // The key is recorded before the pin copy is added, so
                                            // a later tick never draws this message again.
                                            Already_Added_Messages.Add(message.Name);
                                            if (message.pin == "1")
                                            {
                                                messageDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                ((MenuItem)messageDisplayer.pin_it).Header = "UnPin";
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            else
                                            {
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            Chat_Holder_Scroll.ScrollToEnd();
                                            // The pinned copy is a second displayer because a WPF
                                            // element can have only one visual parent.
                                            if (message.pin == "1")
                                            {
                                                DocumentDisplayer pinDisplayer = new DocumentDisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                                pinDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                                pinDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                                pinDisplayer.PinClick += Message_PinClick;
                                                pinDisplayer.openpdffile += openpdf_file;

                                                Grid gridpin = new Grid();
                                                gridpin.Margin = new Thickness(0, 5, 0, 5);
                                                gridpin.Children.Add(pinDisplayer);

                                                try
                                                {
                                                    Pin_Holder.Children.Add((gridpin));
                                                    Pin_Holder_Scroll.ScrollToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        MessageBox.Show(ex.ToString() + "Error102");
                                                    });
                                                }
                                            }
                                        }
                                    });

                                    break;

                                case "image":
                                    base.Dispatcher.Invoke(() =>
                                    {
                                        if (!Already_Added_Messages.Any(x => x == message.Name))
                                        {
                                            Imagedisplayer messageDisplayer = new Imagedisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                            messageDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                            messageDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                            messageDisplayer.PinClick += Message_PinClick;
                                            if (App.isPinEnable == "1")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Visible;
                                            }
                                            if (App.isPinEnable == "0")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            if (!message.Self_Message)
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            Grid grid = new Grid();
                                            grid.Margin = new Thickness(0, 5, 0, 5);
                                            grid.Children.Add(messageDisplayer);
                                            Already_Added_Messages.Add(message.Name);
                                            if (message.pin == "1")
                                            {
                                                messageDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                ((MenuItem)messageDisplayer.pin_it).Header = "UnPin";
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            else
                                            {
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            Chat_Holder_Scroll.ScrollToEnd();
                                            if (message.pin == "1")
                                            {
                                                Imagedisplayer messageDisplayer1 = new Imagedisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                                messageDisplayer1.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                                messageDisplayer1.Margin = new Thickness(10, 0, 10, 0);
                                                messageDisplayer1.PinClick += Message_PinClick;

                                                Grid grid1 = new Grid();
                                                grid1.Margin = new Thickness(0, 5, 0, 5);
                                                grid1.Children.Add(messageDisplayer1);

                                                try
                                                {
                                                    Pin_Holder.Children.Add((grid1));
                                                    Pin_Holder_Scroll.ScrollToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        MessageBox.Show(ex.ToString() + "Error103");
                                                    });
                                                }
                                            }
                                        }
                                    });

                                    break;

                                case "audio":
                                    base.Dispatcher.Invoke(() =>
                                    {
                                        if (!Already_Added_Messages.Any(x => x == message.Name))
                                        {
                                            Chat_audioPlayer messageDisplayer = new Chat_audioPlayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                            messageDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                            messageDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                            messageDisplayer.PinClick += Message_PinClick;
                                            messageDisplayer.Tag = message;
                                            if (App.isPinEnable == "1")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Visible;
                                            }
                                            if (App.isPinEnable == "0")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            if (!message.Self_Message)
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            Grid grid = new Grid();
                                            grid.Margin = new Thickness(0, 5, 0, 5);

                                            // Audio rows get a fixed height of 70 px.
                                            grid.Height = 70;
                                            grid.Children.Add(messageDisplayer);

                                            Already_Added_Messages.Add(message.Name);
                                            if (message.pin == "1")
                                            {
                                                messageDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                ((MenuItem)messageDisplayer.pin_it).Header = "UnPin";
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            else
                                            {
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            Chat_Holder_Scroll.ScrollToEnd();
                                            if (message.pin == "1")
                                            {
                                                Chat_audioPlayer pinDisplayer = new Chat_audioPlayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                                pinDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                                pinDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                                pinDisplayer.PinClick += Message_PinClick;

                                                Grid gridpin = new Grid();
                                                gridpin.Margin = new Thickness(0, 5, 0, 5);
                                                gridpin.Children.Add(pinDisplayer);

                                                try
                                                {
                                                    Pin_Holder.Children.Add((gridpin));
                                                    Pin_Holder_Scroll.ScrollToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        MessageBox.Show(ex.ToString() + "Error104");
                                                    });
                                                }
                                            }
                                        }
                                    });

                                    break;

                                case "url":
                                    base.Dispatcher.Invoke(() =>
                                    {
                                        if (!Already_Added_Messages.Any(x => x == message.Name))
                                        {
                                            WebViewDisplayer messageDisplayer = new WebViewDisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                            messageDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                            messageDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                            messageDisplayer.PinClick += Message_PinClick;
                                            messageDisplayer.openWebViewURL += Message_WebLinkClick;
                                            if (App.isPinEnable == "1")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Visible;
                                            }
                                            if (App.isPinEnable == "0")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            if (!message.Self_Message)
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            Grid grid = new Grid();
                                            grid.Margin = new Thickness(0, 5, 0, 5);
                                            grid.Children.Add(messageDisplayer);
                                            Already_Added_Messages.Add(message.Name);
                                            if (message.pin == "1")
                                            {
                                                messageDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                ((MenuItem)messageDisplayer.pin_it).Header = "UnPin";
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            else
                                            {
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            Chat_Holder_Scroll.ScrollToEnd();
                                            if (message.pin == "1")
                                            {
                                                WebViewDisplayer pinDisplayer = new WebViewDisplayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                                pinDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                                pinDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                                pinDisplayer.PinClick += Message_PinClick;
                                                pinDisplayer.openWebViewURL += Message_WebLinkClick;

                                                Grid gridpin = new Grid();
                                                gridpin.Margin = new Thickness(0, 5, 0, 5);
                                                gridpin.Children.Add(pinDisplayer);

                                                try
                                                {
                                                    Pin_Holder.Children.Add((gridpin));
                                                    Pin_Holder_Scroll.ScrollToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        MessageBox.Show(ex.ToString() + "Error105");
                                                    });
                                                }
                                            }
                                        }
                                    });

                                    break;

                                default:
                                    base.Dispatcher.Invoke(() =>
                                    {
                                        if (!Already_Added_Messages.Any(x => x == message.Name))
                                        {
                                            Message_Displayer messageDisplayer = new Message_Displayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                            messageDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                            messageDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                            messageDisplayer.PinClick += Message_PinClick;
                                            if (App.isPinEnable == "1")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Visible;
                                            }
                                            if (App.isPinEnable == "0")
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            if (!message.Self_Message)
                                            {
                                                messageDisplayer.menu_button.Visibility = Visibility.Collapsed;
                                            }
                                            Grid grid = new Grid();
                                            grid.Margin = new Thickness(0, 5, 0, 5);
                                            grid.Children.Add(messageDisplayer);
                                            Already_Added_Messages.Add(message.Name);
                                            if (message.pin == "1")
                                            {
                                                messageDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                ((MenuItem)messageDisplayer.pin_it).Header = "UnPin";
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            else
                                            {
                                                Chat_Holder.Children.Add(grid);
                                            }
                                            Chat_Holder_Scroll.ScrollToEnd();
                                            if (message.pin == "1")
                                            {
                                                Message_Displayer pinDisplayer = new Message_Displayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                                pinDisplayer.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                                pinDisplayer.Margin = new Thickness(10, 0, 10, 0);
                                                pinDisplayer.PinClick += Message_PinClick;
                                                // The text copy in the pin panel hides its menu and
                                                // shows the pin icon.
                                                pinDisplayer.menu_button.Visibility = Visibility.Hidden;
                                                pinDisplayer.pin_picture.Visibility = Visibility.Visible;
                                                Grid gridpin = new Grid();
                                                gridpin.Margin = new Thickness(0, 5, 0, 5);
                                                gridpin.Children.Add(pinDisplayer);

                                                try
                                                {
                                                    Pin_Holder.Children.Add((gridpin));
                                                    Pin_Holder_Scroll.ScrollToEnd();
                                                }
                                                catch (Exception ex)
                                                {
                                                    Application.Current.Dispatcher.Invoke(() =>
                                                    {
                                                        MessageBox.Show(ex.ToString() + "Error106");
                                                    });
                                                }
                                            }
                                        }
                                    });

                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while sorting the message list: " + ex.Message);
                }


            }
        }

        public event EventHandler On_savepdf;
        public event EventHandler On_savepdfclose;
        public event EventHandler On_openWebViewLink;
        /// <summary>
        /// Puts the link text and the message's Name into App fields, then raises
        /// On_openWebViewLink so the host can open the link.
        /// </summary>
        public async void Message_WebLinkClick(object sender, EventArgs e)
        {
            string url = (sender as WebViewDisplayer).Message.Text;
            App.link_Name = (sender as WebViewDisplayer).msgInfo.Name;
            App.chat_message_Link_URL = url;
            if (On_openWebViewLink != null)
            {
                On_openWebViewLink(this, e);
            }
        }

        public event EventHandler End_session;

        /// <summary>
        /// Puts the PDF address and the message's Name into App fields, then raises On_savepdf for
        /// the host.
        /// </summary>
        public async void openpdf_file(object sender, EventArgs e)
        {
            string url = (sender as DocumentDisplayer).pdfurl;
            App.pdf_Name = (sender as DocumentDisplayer).msgInfo.Name;
            App.chat_message_PDF_URL = url;
            if (On_savepdf != null)
            {
                On_savepdf(this, e);
            }
        }

        /// <summary>
        /// Handles pin and unpin from a text message's menu; other displayer types are ignored
        /// here. A pin_value of "1" adds a copy to Pin_Holder, and "0" removes the copy with the
        /// same Msgkey. In live Firebase mode the new value is then written to the message's pin
        /// child, in the node that matches the room scope.
        /// </summary>
        private async void Message_PinClick(object sender, EventArgs e)
        {
            MessageDisplayerInfo to_send = new MessageDisplayerInfo();
            string pin_value = "";
            if (sender is Message_Displayer)
            {
                to_send = (sender as Message_Displayer).msgInfo;

                pin_value = (sender as Message_Displayer).pin_value;
                string settingNode = ID + "_" + pin_value;
                string MSgkey = pin_value;
                // The info's pin becomes this user's ID, "_" and the new value, and the pin copy
                // is built with it.
                to_send.pin = settingNode;
                var key = to_send.Name;
                if (pin_value == "1")
                {
                    Message_Displayer message_Displayer = new Message_Displayer(to_send.UserName, to_send.date, to_send.Message, to_send.Self_Message, to_send.Name, to_send.pin, to_send.UserID, to_send);
                    Dispatcher.Invoke(() =>
                    {
                        message_Displayer.HorizontalAlignment = to_send.UserID == ID ? HorizontalAlignment.Right : HorizontalAlignment.Left;

                        message_Displayer.Margin = new Thickness(0, 5, 10, 5);
                        message_Displayer.pin_picture.Visibility = Visibility.Visible;
                        message_Displayer.menu_button.Visibility = Visibility.Collapsed;
                        if (((MenuItem)message_Displayer.pin_it).Header == "UnPin")
                        {
                            ((MenuItem)message_Displayer.pin_it).Visibility = Visibility.Collapsed;
                        }
                        Pin_Holder.Children.Add(message_Displayer);
                    });
                }
                else if (pin_value == "0")
                {
                    Message_Displayer message_Display = sender as Message_Displayer;
                    Dispatcher.Invoke(() =>
                    {
                        // Pin_Holder holds copies both bare (added here) and wrapped in a Grid
                        // (added by the redraw), so both shapes are checked. Returning right after
                        // Remove ends the loop before the changed collection is enumerated again.
                        foreach (var child in Pin_Holder.Children)
                        {
                            try
                            {
                                var g = child as Grid;
                                if (child as Message_Displayer != null)
                                {
                                    var compMesg = child as Message_Displayer;
                                    if (message_Display.Msgkey == compMesg.Msgkey)
                                    {
                                        Pin_Holder.Children.Remove((child as UIElement));
                                        return;
                                    }
                                }
                                else
                                {
                                    var compMesg = (g).Children[0] as Message_Displayer;
                                    if (message_Display.Msgkey == compMesg.Msgkey)
                                    {
                                        Pin_Holder.Children.Remove((child as UIElement));
                                        return;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    });
                }
                if (Is_Live_Video && Client1 != null)
                {
                    if (public_chat)
                    {
                        // Name lost the key's first character. A "-" is put back to address the
                        // node.
                        key = "-" + key;
                        await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1ToM).Child(key).Child("pin").PutAsync(MSgkey);
                    }else
                    {
                        key = "-" + key;
                        await Client1.Child(Chat_MasterNode).Child(Chat_Node).Child(Chat_Node_1To1).Child(ID).Child(key).Child("pin").PutAsync(MSgkey);
                    }
                }


            }
        }

        private void Poll_Result_Getting_Worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            base.Dispatcher.Invoke(() => { return; });
        }

        private void Poll_Hiding_Timer_Tick(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hover highlight: only a background of exactly the colour tested is replaced with RGB
        /// 102,102,102.
        /// </summary>
        private void Send_Btn_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Border)
            {
                Border img = sender as Border;
                if ((img.Background as SolidColorBrush).Color == (Color)(ColorConverter.ConvertFromString("#ec690e")))
                {
                    img.Background = new SolidColorBrush(Color.FromRgb(102, 102, 102));
                }
            }
        }

        /// <summary>
        /// On leaving, the hover colour is replaced with RGB 68,102,102; any other background is
        /// left alone.
        /// </summary>
        private void Send_Btn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Border)
            {
                Border img = sender as Border;
                if ((img.Background as SolidColorBrush).Color == Color.FromRgb(102, 102, 102))
                {
                    img.Background = new SolidColorBrush(Color.FromRgb(68, 102, 102));
                }
            }
        }

        private void Poll_Answering_worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            base.Dispatcher.Invoke(() =>
            {
                return;
            });
        }

        /// <summary>
        /// Records which of the four poll borders was clicked as "1" to "4", hides Poll_Main and
        /// starts Poll_Answering_worker unless it is busy.
        /// </summary>
        private void Poll_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border)
            {
                if (sender == Poll_1)
                {
                    poll = "1";
                }
                if (sender == Poll_2)
                {
                    poll = "2";
                }
                if (sender == Poll_3)
                {
                    poll = "3";
                }
                if (sender == Poll_4)
                {
                    poll = "4";
                }

                Poll_Main.Visibility = Visibility.Hidden;
                if (!Poll_Answering_worker.IsBusy)
                {
                    Poll_Answering_worker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Switching to the poll tab resets all tabs and highlights this one: the listed app ids
        /// get a fixed grey, all others the primary colour. Opening the tab also clears the poll
        /// badge. Unlike the other tabs, it leaves any open poll or result overlay showing.
        /// </summary>
        private void Poll_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Poll_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Poll_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Poll_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }

                Poll_Holder_Scroll.Visibility = Visibility.Visible;
            }
            Reset_Poll_Unread_Count();
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Same tab switch for resources; it also hides the poll overlay.
        /// </summary>
        private void Resource_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Resource_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Resource_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Resource_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }

                Resource_Holder_Scroll.Visibility = Visibility.Visible;
            }
            try
            {
                if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
                {
                    Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Reset_Top_Level_Buttons collapses the compose row. The row reopens here only if
        /// Is_Locked is false, so a lock stays in force when the user switches back to chat.
        /// </summary>
        private void Chat_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Chat_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Chat_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Chat_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }
                Chat_Holder_Scroll.Visibility = Visibility.Visible;
                if (!Is_Locked)
                {
                    Compose_Area_Grid_Row.Height = new GridLength(40);
                }
                Compose_Area.Visibility = Visibility.Visible;
            }
            try
            {
                if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
                {
                    Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
            Reset_Chat_Unread_Count();
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Same tab switch for the index list.
        /// </summary>
        private void Index_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Index_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Index_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Index_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }

                Index_Holder_Scroll.Visibility = Visibility.Visible;
            }
            try
            {
                if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
                {
                    Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Opens the compose row for the add-bookmark area whatever Is_Locked says, since bookmarks
        /// are not chat.
        /// </summary>
        private void Bookmark_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Bookmark_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Bookmark_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Bookmark_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }

                Bookmark_Holder_Scroll.Visibility = Visibility.Visible;
                Compose_Area_Grid_Row.Height = new GridLength(40);
                Add_Bookmark_Area.Visibility = Visibility.Visible;
            }
            try
            {
                if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
                {
                    Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
            Focus_On_Parent_Main_Window();
        }

        public event EventHandler Add_Bookmark_Click;

        /// <summary>
        /// Raises Add_Bookmark_Click first and reads Bookmark_Info and Video_Time afterwards, so
        /// values a listener sets during the event are used. When both are non-empty, a worker
        /// starts with a copy of the three values. Bookmark_Info is cleared either way.
        /// </summary>
        private void Add_Bookmark_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Add_Bookmark_Click != null)
            {
                Add_Bookmark_Click(sender, e);
            }

            if (!string.IsNullOrEmpty(Bookmark_Info) && !string.IsNullOrEmpty(Video_Time))
            {
                BackgroundWorker Bookmark_Adding_Worker = new BackgroundWorker();
                Bookmark_Adding_Worker.DoWork += Save_Bookmark_To_Server_DoWork;
                Bookmark_Adding_Worker.RunWorkerCompleted += Save_Bookmark_To_Server_RunWorkerCompleted;
                Bookmark_Adding_Worker.RunWorkerAsync(new string[] { Video_ID, Video_Time, Bookmark_Info });
            }
            Bookmark_Info = "";
            Focus_On_Parent_Main_Window();
        }

        private void Save_Bookmark_To_Server_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// The server call runs on the worker thread; only the new card is added through the
        /// dispatcher. On failure the server's message is shown.
        /// </summary>
        private void Save_Bookmark_To_Server_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is string[] Bookmark_Info)
            {
                string Video_ID = Bookmark_Info[0];
                string Video_Time = Bookmark_Info[1];
                string Info = Bookmark_Info[2];
                var res = API_Manager.Save_Bookmark_To_Server(Video_ID, Video_Time, Info);
                if (res.status)
                {
                    base.Dispatcher.Invoke(() =>
                    {
                        // res.data must be a Bookmark. The card is tagged with it so that seek and
                        // delete can read it back.
                        Bookmark Bookmark_Data = res.data as Bookmark;
                        Bookmark_Displayer bookmark_displayer = new Bookmark_Displayer(Bookmark_Data.time, Bookmark_Data.info);
                        bookmark_displayer.Tag = Bookmark_Data;
                        bookmark_displayer.Margin = new Thickness(5, 10, 5, 0);
                        bookmark_displayer.MouseDown += Bookmark_Displayer_MouseDown;
                        bookmark_displayer.Delete_Bookmark += Bookmark_Displayer_Delete_Bookmark;

                        Bookmark_Holder.Children.Add(bookmark_displayer);
                    });
                }
                else
                {
                   Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(res.message, "Information",  System.Windows.MessageBoxButton.OK);
                    });
                }
            }
        }

        private void Send_Btn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens the Q&amp;A tab and loads the doubts from the poll service. Poll_Btn is disabled
        /// while this runs and turned back on 1 s after each way out. Fewer than two doubts shows a
        /// not-ready message. Any earlier upvote by this user hides the submit area, and the state
        /// value then chooses the view: unPublishDoubt shows a notice on white, publishDoubt allows
        /// upvoting only when none are made, and publishCompletedDoubt closes upvoting; the last
        /// two list the doubts on black.
        /// </summary>
        private async void Qns_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Poll_Btn.IsEnabled = false;
            Reset_Top_Level_Buttons();
            Reset_Upvotes_Unread_Count();
            GetUpvotesData getUpvotesData = new GetUpvotesData();
            Qns_Holder_Scroll.Visibility = Visibility.Visible;
            getUpvotesData.video_id = (Video_Id).ToString();
            getUpvotesData.user_id = App.User_ID;
            Qns_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
            // Position_list collects the doubts picked during this visit, and each opening empties
            // it.
            App.Position_list.Clear();
            string response = await SendQuestionUpdateAsync(getUpvotesData);
            if (response != null)
            {
                try
                {
                    var root = JsonConvert.DeserializeObject<websocket_Qns_Upvotes_Data>(response);
                    if (root.data != null)
                    {
                        var res1 = root.data as List<Datum1>;
                        // Count > 1, so a single doubt is treated like none.
                        if (res1.Count > 1)
                        {
                            bool containsValue = res1.Any(dict => dict.is_upVoted.Contains("1"));
                            if (containsValue)
                            {
                                UpVotes_Submit_Area.Visibility = Visibility.Hidden;
                                UpVotes_Submit_Area_Btn.Visibility = Visibility.Hidden;
                                App.Attempted_Upvotes_Count = true;
                            }
                            else
                            {
                                App.Attempted_Upvotes_Count = false;
                            }

                            if (root.state == "unPublishDoubt")
                            {
                                Compose_Area_Grid_Row.Height = new GridLength(0);
                                App.Unpvotes_Attempted = false;
                                Unpublish_msg.Visibility = Visibility.Visible;
                                UnPublishmessage.Text = "Stay Alert! The Q and A session for today's  class is about to begin.";

                                Qns_Holder_Scroll.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                            }
                            else if (root.state == "publishDoubt" || root.state == "publishCompletedDoubt")
                            {
                                if (root.state == "publishDoubt")
                                {
                                    if (!containsValue)
                                    {
                                        Compose_Area_Grid_Row.Height = new GridLength(40);
                                        App.Unpvotes_Attempted = false;
                                        UpVotes_Submit_Area.Visibility = Visibility.Visible;
                                        UpVotes_Submit_Area_Btn.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        Compose_Area_Grid_Row.Height = new GridLength(0);
                                        App.Unpvotes_Attempted = true;
                                        UpVotes_Submit_Area.Visibility = Visibility.Hidden;
                                        UpVotes_Submit_Area_Btn.Visibility = Visibility.Hidden;
                                    }
                                }

                                if (root.state == "publishCompletedDoubt")
                                {
                                    Compose_Area_Grid_Row.Height = new GridLength(0);
                                    App.Unpvotes_Attempted = true;
                                    UpVotes_Submit_Area.Visibility = Visibility.Hidden;
                                    UpVotes_Submit_Area_Btn.Visibility = Visibility.Hidden;
                                }


                                Unpublish_msg.Visibility = Visibility.Hidden;

                                Qns_Holder_Scroll.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                                Qns_Holder.Children.Clear();


                                 Application.Current.Dispatcher.Invoke(() =>
                                  {
                                      foreach (var data in res1)
                                      {
                                          var quest = new Question_AnsUser_Control((data.image), data.upvotes, data,root.state);
                                          quest.Margin = new Thickness(5);

                                          // Doubts whose is_upVoted is neither "0" nor "1" are not
                                          // listed.
                                          if (data.is_upVoted == "1")
                                          {
                                              quest.like.Visibility = Visibility.Visible;
                                              quest.unlike.Visibility = Visibility.Hidden;
                                              Qns_Holder.Children.Add(quest);
                                          }
                                          else if (data.is_upVoted == "0")
                                          {
                                              quest.unlike.Visibility = Visibility.Visible;
                                              quest.like.Visibility = Visibility.Hidden;
                                              Qns_Holder.Children.Add(quest);
                                          }
                                      }
                                  });
                            }
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show("Q&A Doubt Not Generated yet.");
                            });
                            await Task.Delay(1000);
                            Poll_Btn.IsEnabled = true;
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure shows the raw response, which can be the error sentence from
                    // SendQuestionUpdateAsync.
                    MessageBox.Show(response);
                    Poll_Btn.IsEnabled = true;
                    return;
                }
            }
            await Task.Delay(1000);
            Poll_Btn.IsEnabled = true;
        }

        /// <summary>
        /// Posts to /manageDoubt/getDoubts on the poll service. With no poll URL it shows a message
        /// and returns null, which the caller skips; HTTP failures return an "Error: ..." sentence.
        /// </summary>
        public async Task<string> SendQuestionUpdateAsync(GetUpvotesData getUpvotesData)
        {
            if (livechatdata.pollSocketUrl != null)
            {
                string url = livechatdata.pollSocketUrl + "/manageDoubt/getDoubts";
                var jsonContent = new StringContent(JsonConvert.SerializeObject(getUpvotesData), Encoding.UTF8, "application/json");
                try
                {
                    var response = await httpClient.PostAsync(url, jsonContent);
                    response.EnsureSuccessStatusCode();
                    var responseBody = await response.Content.ReadAsStringAsync();

                    return responseBody;
                }
                catch (HttpRequestException e)
                {
                    return ($"Error: {e.Message} while receive upvotes");
                }
            }
            else
            {
                MessageBox.Show("Url Not found");
                return null;
            }

        }

        /// <summary>
        /// Sends the selected doubts as one comma-joined key list; positions 2 and 5 give "2,5". An
        /// empty selection shows a prompt, and the user must confirm. A reply that carries a
        /// message closes the submit area and the compose row and marks upvotes as done.
        /// </summary>
        private async void Add_Upvotes_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var appendedString = string.Join(",", App.Position_list.Select(p => p.Position));
            if (string.IsNullOrEmpty(appendedString))
            {
                MessageBox.Show("Please select at least one doubt.");
                return;
            }
            if (MessageBox.Show("Are you sure want to continue?", "Confirmation", MessageBoxButton.YesNo) == DialogResult.Yes)
            {
                SendUpvotesData sendUpvotesData = new SendUpvotesData();
                sendUpvotesData.video_id = Video_Id.ToString();
                sendUpvotesData.user_id = App.User_ID;
                sendUpvotesData.upvoted_key = appendedString;
                var res = await SendUpvotesUpdateAsync(sendUpvotesData);
                UpvotesPositiveResponseFromServer response;
                try
                {
                    response = JsonConvert.DeserializeObject<UpvotesPositiveResponseFromServer>(res);
                }
                catch
                {
                    // A failed request returns its error sentence, not JSON.
                    MessageBox.Show(res);
                    return;
                }
                if (response.message != null)
                {
                    MessageBox.Show(response.message);
                    UpVotes_Submit_Area.Visibility = Visibility.Hidden;
                    UpVotes_Submit_Area_Btn.Visibility = Visibility.Hidden;
                    Compose_Area_Grid_Row.Height = new GridLength(0);
                    App.Unpvotes_Attempted = true;
                }
            }
        }

        /// <summary>
        /// Posts to /manageDoubt/upVotes. Like the other helpers, a failure returns text instead of
        /// throwing.
        /// </summary>
        public async Task<string> SendUpvotesUpdateAsync(SendUpvotesData sendUpvotesData)
        {
            string url = livechatdata.pollSocketUrl + "/manageDoubt/upVotes";
            var jsonContent = new StringContent(JsonConvert.SerializeObject(sendUpvotesData), Encoding.UTF8, "application/json");
            try
            {
                var response = await httpClient.PostAsync(url, jsonContent);
                response.EnsureSuccessStatusCode();
                var responseBody = await response.Content.ReadAsStringAsync();

                return responseBody;
            }
            catch (HttpRequestException e)
            {
                return ($"Error: {e.Message}" + "while send upvotes");
            }
        }

        private void reactionbutton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Border button)
            {
                // Get the position of the reaction button on the screen
                Point buttonTopLeft = button.TransformToAncestor(this).Transform(new Point(0, 0));

                // Position the emoji panel next to the button
                Canvas.SetLeft(EmojiPanel, buttonTopLeft.X);
                // Subtracting the panel's ActualHeight puts its bottom edge on the button's top.
                // Reaction is placed on the button itself with a fresh transform, and each click
                // toggles the panel.
                Canvas.SetTop(EmojiPanel, buttonTopLeft.Y - EmojiPanel.ActualHeight);
                Canvas.SetLeft(Reaction, buttonTopLeft.X);
                Canvas.SetTop(Reaction, buttonTopLeft.Y);
                Reaction.RenderTransform = new TranslateTransform();

                if (EmojiPanel.Visibility == Visibility.Collapsed)
                {
                    EmojiPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    EmojiPanel.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Begins the 30 s reaction cooldown: the default emoji is hidden, the button is disabled
        /// and the countdown is shown from 30.
        /// </summary>
        private void StartTimer()
        {
            _remainingTime = TimerDuration;
            _isTimerRunning = true;
            defaultemoji.Visibility = Visibility.Collapsed;
            reactionbutton.IsEnabled = false;
            countdownTextBlock.Visibility = Visibility.Visible;
            countdownTextBlock.Text = (30).ToString();
            _timer.Start();
        }
        /// <summary>
        /// Sends at most one emoji reaction per cooldown; a click during the 30 s is ignored. The
        /// panel closes and, in MQTT mode only, an emojiReaction message carrying the emoji text is
        /// published to topic_chatNode. In other modes the cooldown still starts.
        /// </summary>
        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (!_isTimerRunning)
            {
                StartTimer();


                if (sender is Border button)
                {
                    EmojiPanel.Visibility = Visibility.Collapsed;
                    if (button.Child is Emoji.Wpf.TextBlock textBlock && livechatdata.is_firebase == "0")
                    {
                        ReactionMessage reactionMessage = new ReactionMessage
                        {
                            type = "emojiReaction",
                            message = textBlock.Text
                        };
                        string serializeObject = JsonConvert.SerializeObject(reactionMessage);
                        mqttClient.Publish(topic_chatNode, Encoding.UTF8.GetBytes(serializeObject));
                    }
                }

            }
        }


        /// <summary>
        /// Animates a reaction border: it rises 500 px from its start point and fades from opacity
        /// 1 to 0, both over 2 s.
        /// </summary>
        private void StartReactionAnimation(Border reactionBorder, Point startPosition)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Ensure a max of 500 reactions
                if (ReactionCanvas.Children.Count >= 500)
                {
                    ReactionCanvas.Children.RemoveAt(0); // Remove the oldest reaction
                }
                // Create animations for movement and fading
                DoubleAnimation moveUpAnimation = new DoubleAnimation
                {
                    From = startPosition.Y,
                    To = startPosition.Y - 500,
                    Duration = TimeSpan.FromSeconds(2)
                };

                DoubleAnimation fadeOutAnimation = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = TimeSpan.FromSeconds(2)
                };

                reactionBorder.BeginAnimation(Canvas.TopProperty, moveUpAnimation);
                reactionBorder.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation);

                // Remove the reaction after the animation is complete
                fadeOutAnimation.Completed += (s, e) =>
                {
                    ReactionCanvas.Children.Remove(reactionBorder);
                };
            });
        }

        /// <summary>
        /// Asks for confirmation, then deletes on a worker, passing the clicked displayer as the
        /// worker's argument.
        /// </summary>
        private void Bookmark_Displayer_Delete_Bookmark(object? sender, EventArgs e)
        {
            if (sender is Bookmark_Displayer)
            {
                if (MessageBox.Show(("Do you really want to delete this bookmark?"), "Confirmation",  System.Windows.MessageBoxButton.YesNo) == DialogResult.Yes)
                {
                    BackgroundWorker Delete_Bookmark_Worker = new BackgroundWorker();
                    Delete_Bookmark_Worker.DoWork += Delete_bookmark_BG_Worker_DoWork;
                    Delete_Bookmark_Worker.RunWorkerAsync(sender);
                }
            }
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// The server call runs inside Dispatcher.Invoke, so it executes on the UI thread while the
        /// worker only waits. The card is removed only when the server reports success.
        /// </summary>
        private void Delete_bookmark_BG_Worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is Bookmark_Displayer bookmark_displayer)
            {
                base.Dispatcher.Invoke(() =>
                {
                    var Response = API_Manager.Delete_Bookmark_From_Server((bookmark_displayer.Tag as Bookmark).id);
                    if (Response.status)
                    {
                        Bookmark_Holder.Children.Remove(bookmark_displayer);
                    }
                });
            }
        }

        /// <summary>
        /// Same tab switch for pinned messages; it also hides the poll overlay.
        /// </summary>
        private void Pin_Btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Pin_Holder_Scroll.Visibility != Visibility.Visible)
            {
                Reset_Top_Level_Buttons();
                if (App.clientdetails.appid == "126" || App.clientdetails.appid == "212" || App.clientdetails.appid == "191")
                {
                    Pin_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString("#cccccc")));
                }
                else
                {
                    Pin_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.primarycolor)));
                }

                Pin_Holder_Scroll.Visibility = Visibility.Visible;
            }
            try
            {
                if (Take_Poll_And_Result_Holder.Visibility == Visibility.Visible)
                {
                    Take_Poll_And_Result_Holder.Visibility = Visibility.Hidden;
                }
            }
            catch
            {

            }
            Focus_On_Parent_Main_Window();
        }

        /// <summary>
        /// Puts every tab into its closed state: all panels hidden, all buttons painted with the
        /// secondary colour, the compose, bookmark and upvote areas hidden, the emoji panel closed
        /// and the notice text cleared. Each tab handler calls it first and then opens its own
        /// panel, so only one panel shows at a time.
        /// </summary>
        private void Reset_Top_Level_Buttons()
        {
            Chat_Holder_Scroll.Visibility = Visibility.Hidden;
            Resource_Holder_Scroll.Visibility = Visibility.Hidden;
            Poll_Holder_Scroll.Visibility = Visibility.Hidden;
            Index_Holder_Scroll.Visibility = Visibility.Hidden;
            Bookmark_Holder_Scroll.Visibility = Visibility.Hidden;
            Pin_Holder_Scroll.Visibility = Visibility.Hidden;
            UpVotes_Submit_Area.Visibility = Visibility.Hidden;
            Qns_Holder_Scroll.Visibility = Visibility.Hidden;
            Unpublish_msg.Visibility = Visibility.Hidden;
            UnPublishmessage.Text = "";
            Chat_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Resource_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Poll_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Index_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Bookmark_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Pin_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));
            Qns_Btn.Background = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(App.clientdetails.secondarycolor)));

            // Collapses the compose row whatever the lock state. Chat_Btn_MouseDown and
            // Bookmark_Btn_MouseDown open it again when they need it.
            Compose_Area_Grid_Row.Height = new GridLength(0);
            Compose_Area.Visibility = Visibility.Hidden;
            Add_Bookmark_Area.Visibility = Visibility.Hidden;
            UpVotes_Submit_Area.Visibility = Visibility.Hidden;
            UpVotes_Submit_Area_Btn.Visibility = Visibility.Hidden;
            EmojiPanel.Visibility = Visibility.Collapsed;
        }
    }
}
