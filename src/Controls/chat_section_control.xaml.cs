/*
 * Displays and sends the messages of one course group's chat room through Firebase Realtime
 * Database, and uploads file attachments to S3 so they can be posted as links. On Loaded the
 * control creates the Firebase client, reads the user's status record to restore interact and
 * joined_at, subscribes to the room's chat_data and marks the user online. Unloaded ends that
 * subscription and marks the user offline. Incoming events become MessageDisplayerInfo entries in
 * Message_List under Live_LOCK, and a one-second DispatcherTimer sorts the list and adds a bubble
 * for each entry whose Name is not yet in Already_Added_Messages. Outgoing text passes through a
 * BackgroundWorker into SendMessage, and countmessage is shared by both directions: each received
 * message resets it, and each send adds one.
 */
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WelneNia.Chat_folder;
using WelneNia.Models;
using Microsoft.Win32;
using System.Management;
using System.Net.Http;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon;
using System.Net.Http.Headers;
using System.Globalization;
using Amazon.CognitoIdentity;

namespace WelneNia.Controls
{
    /// <summary>
    /// Interaction logic for chat_section_control.xaml
    /// </summary>
    public partial class Chat_section_control : UserControl
    {

        /// <summary>
        /// Filled only by the constructor. ID and Course_Id go into the Firebase paths and into
        /// every outgoing record, and Name and Mobile go into sent messages and status records.
        /// </summary>
        public string Course_Group_Name;
        public string Name;
        public string ID;
        public string Course_Id;
        public string Mobile;

        /// <summary>
        /// Field initializers run before the constructor body, so App.clientdetails must already be
        /// set when this control is constructed. Every Firebase path used here starts at this node.
        /// </summary>
        public string Chat_MasterNode = $"{App.clientdetails.appid}/chat_master";
        /// <summary>
        /// UserControl_Loaded builds Client1 from this URL, so the URL is read at construction but
        /// used only on load.
        /// </summary>
        string BasePath = App.clientdetails.firebaseurl;
        string API_KEY = App.clientdetails.Firebasekey;

        /// <summary>
        /// Stays null until UserControl_Loaded. SendMessage, Update_Status and Load_Subscribe_Chat
        /// dereference it inside their try blocks, so a call made before load ends in their catch
        /// handlers.
        /// </summary>
        FirebaseClient Client1;

        //Operation Node
        public string Chat_Node = "1234";
        /// <summary>
        /// Path segments under Chat_MasterNode. Room messages live at
        /// {appid}_{Course_Id}/1TO1/chat_data, each sent message is also posted to Chat_Node/1TOM,
        /// and the user's status record is Chat_Node/User/{ID}.
        /// </summary>
        public string Chat_Node_1To1 = "1TO1";
        public string Chat_Node_1ToM = "1TOM";
        public string Poll_Node = "Poll";
        public string Chat_Node_Status_Update = "User";

        /// <summary>
        /// DoWork is attached once, in the constructor. BackgroundWorker.RunWorkerAsync throws
        /// InvalidOperationException if a previous run is still busy, so text sends go through it
        /// one at a time.
        /// </summary>
        BackgroundWorker Message_Sending_Worker = new BackgroundWorker();
        /// <summary>
        /// Subscribe_Live1 holds the chat_data subscription, and null means "not subscribed". The
        /// ??= in Load_Subscribe_Chat and the reset in UserControl_Unloaded both rely on that.
        /// </summary>
        IDisposable Subscribe_Live1, Subscribe_Live2;

        /// <summary>
        /// Shared by Set_Message, which runs in the subscription callback, and by the timer tick,
        /// which sorts Message_List.
        /// </summary>
        object Live_LOCK = new object();

        /// <summary>
        /// Holds every message received while the control lives, and is never trimmed. Each tick
        /// re-sorts the whole list and walks all of it.
        /// </summary>
        List<MessageDisplayerInfo> Message_List = new List<MessageDisplayerInfo>();

        /// <summary>
        /// Names (message keys) of messages that already have a bubble. Each tick walks the entire
        /// list, and this check keeps that walk from adding a second bubble, including for a
        /// repeated event with the same key.
        /// </summary>
        List<string> Already_Added_Messages = new List<string>();

        /// <summary>
        /// Set on each Load_Subscribe_Chat call, either from the status record's joined_at or from
        /// the shifted server time.
        /// </summary>
        string joined_at = "";

        /// <summary>
        /// One-shot use: Set_Message starts it and the Tick handler stops it first. It fires about
        /// a second after a message arrives and then waits for the next Start.
        /// </summary>
        DispatcherTimer LiveMessageSettingTimer = new DispatcherTimer();

        /// <summary>
        /// Set_Message adds 1 to LiveTimerJerry only while it is less than LiveTimerTom + 2. With
        /// both starting at 0, Jerry goes 0, 1, 2 and then stays at 2.
        /// </summary>
        int LiveTimerTom;
        int LiveTimerJerry;
        int PollTimerTom;

        int PollTimerJerry;

        /// <summary>
        /// Keys of chat_data from a shallow read, refreshed on every Load_Subscribe_Chat call.
        /// </summary>
        List<FirebaseObject<bool>> Pre_Message_List;

        /// <summary>
        /// Reply state filled by the three reply handlers and read when the next message is built.
        /// image_url also decides the cache path in FileName.
        /// </summary>
        string rep_Id, image_url ,rep_Image;

        /// <summary>
        /// True once this user has sent in this room. SendMessage sets it and writes "1" to the
        /// status record, Load_Subscribe_Chat reloads it from that record, and Update_Status writes
        /// "1" or null.
        /// </summary>
        bool interact;
        /// <summary>
        /// The last known message_id, used to number outgoing messages. Example: if the latest
        /// received message has id "41", the next send pre-increments it and posts "42".
        /// </summary>
        public int countmessage;

        /// <summary>
        /// course_Group_Name must be a non-empty string. Substring(0, 1) below throws on an empty
        /// string, and the call fails on null.
        /// </summary>
        public Chat_section_control(string course_Group_Name, string course_ID, string Id, string name, string mobile)
        {
            InitializeComponent();

            // The XAML binds to this separate Client_details, which holds only the theme colours,
            // logo and version as they are at construction time.
            Client_details myClientDetails = new WelneNia.Models.Client_details
            {
                secondarycolor = App.clientdetails.secondarycolor,
                primarycolor = App.clientdetails.primarycolor,
                logopath = App.clientdetails.logopath,
                version = App.clientdetails.version,
                complementary_color = App.clientdetails.complementary_color,
                foreground_color_1 = App.clientdetails.foreground_color_1
            };
            this.DataContext = myClientDetails;


            this.Course_Group_Name = course_Group_Name;

            this.ID = Id;
            this.Course_Id = course_ID;
            this.Name = name;
            this.Mobile = mobile;
            group_name.Text = course_Group_Name;
            // The badge shows the first character of the group name.
            group_alphabet.Text = course_Group_Name.Substring(0, 1);

            // The handler is attached once per instance. Attaching it again would build and post
            // each message twice.
            Message_Sending_Worker.DoWork += Message_Sending_Worker_DoWork;
        }

        /// <summary>
        /// Set to true on any key down and to false on key up in the composer.
        /// </summary>
        public bool Is_Typing = false;

        /// <summary>
        /// Runs on a worker thread, but all of its work is marshalled back through
        /// Dispatcher.Invoke, because it reads replyMess and rep_Id and updates countmessage, all
        /// of which the UI thread also uses.
        /// </summary>
        private void Message_Sending_Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string Message = e.Argument as string;

            try
            {
                // The outer catch only covers Invoke itself. Errors while building or sending are
                // shown by the inner catch.
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        countmessage++;
                        // A non-empty replyMess turns the message into type "reply" carrying
                        // rep_Id and rep_Image. An empty replyMess gives type "text" with blank
                        // reply fields. The date is Server_Time moved 5 h 30 min earlier.
                        // Parse_Date_Time adds 5 h 30 min to numeric dates, so the two shifts
                        // cancel and the displayed time is Server_Time's UTC clock time.
                        MessageToSend Message_to_be_sent = new MessageToSend
                        {
                            id = ID,
                            message = Message,
                            is_active = "1",
                            name = Name,
                            type = replyMess.Text == "" ? "text" : "reply",
                            date = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds(),
                            profile_picture = Properties.Settings.Default.User_Profile,
                            platform = "3",
                            course_id = Course_Id,
                            isplaying = false,
                            reply_Content = replyMess.Text == "" ? "" : replyMess.Text,
                            reply_Id = replyMess.Text == "" ? "" : rep_Id,
                            message_id = countmessage.ToString(),
                            reply_Image = replyMess.Text == "" ? "" : rep_Image,
                            reply_Time = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds().ToString()
                        };

                        // SendMessage is async void, so this returns at its first await, and the
                        // reply panel below is cleared before the post completes.
                        this.SendMessage(Message_to_be_sent);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.ToString());
                    }

                    // Clearing replyMess here is what makes the next message plain "text". This
                    // runs even when building the message threw.
                    cross_PreviewMouseDown(null, null);
                });
            }
            catch
            {
            }
        }
        string newUrl;
        /// <summary>
        /// Posts the same record to two places. The room's chat_data is the node the live
        /// subscription watches, so the sender's own message comes back through Set_Message and is
        /// displayed that way, not by this method.
        /// </summary>
        private async void SendMessage(MessageToSend message)
        {
            try
            {
                // The key Firebase assigns to this post becomes FirebaseObject.Key on the way
                // back, and Set_Message turns that key into the bubble's Name.
                await Client1.Child(Chat_MasterNode)
                .Child($"{App.clientdetails.appid}_{this.Course_Id}")
                .Child(Chat_Node_1To1)
                .Child("chat_data")
                .PostAsync(message, true);

                await Client1.Child(Chat_MasterNode)
                .Child(Chat_Node)
                .Child(Chat_Node_1ToM)
                .PostAsync(message, true);

                // Writes interact = "1" only on the first send after interact was read as false.
                // Load_Subscribe_Chat then restores interact from the server on every call.
                if (interact == false)
                {
                    interact = true;
                    await Client1.Child(Chat_MasterNode)
                    .Child(Chat_Node)
                    .Child(Chat_Node_Status_Update)
                    .Child(this.ID)
                    .Child("interact")
                    .PutAsync("1");
                }
            }
            catch { }

            // Re-reads the user's status after every send. The live subscription is made once (again
            // after Unloaded ends it), so each message is delivered and listed once.
            Load_Subscribe_Chat();
        }

        /// <summary>
        /// PutAsync replaces the whole User/{ID} record, so each call rewrites every field. It is
        /// async void, so callers don't wait, and failures are silently dropped.
        /// </summary>
        public async void Update_Status(bool Online)
        {
            try
            {
                // Online writes the string "true" into online. Offline writes the current
                // Server_Time in epoch milliseconds as a string in the same field. joined_at in
                // both records is unshifted Server_Time, unlike message dates.
                if (Online)
                {
                    await Client1.Child(Chat_MasterNode)
                    .Child(Chat_Node)
                    .Child(Chat_Node_Status_Update)
                    .Child(this.ID)
                    .PutAsync(new Chatting_Status_Update_online
                    {
                        id = ID,
                        name = Name,
                        online = "true",
                        profile_picture = Properties.Settings.Default.User_Profile,
                        type = "3",
                        mobile = Mobile,
                        interact = interact == true ? "1" : null,
                        joined_at = App.Server_Time.ToUnixTimeMilliseconds()
                    });
                }
                else
                {
                    await Client1.Child(Chat_MasterNode)
                    .Child(Chat_Node)
                    .Child(Chat_Node_Status_Update)
                    .Child(this.ID)
                    .PutAsync(new Chatting_Status_Update_Offline
                    {
                        id = ID,
                        name = Name,
                        online = App.Server_Time.ToUnixTimeMilliseconds().ToString(),
                        profile_picture = Properties.Settings.Default.User_Profile,
                        type = "3",
                        mobile = Mobile,
                        interact = interact == true ? "1" : null,
                        joined_at = App.Server_Time.ToUnixTimeMilliseconds()
                    });
                }
            }
            catch { }
        }


        /// <summary>
        /// Called on load and after every send. The reads run inside Task.Run so the UI thread is
        /// not blocked, and the subscription is created only when Subscribe_Live1 is null.
        /// </summary>
        private async void Load_Subscribe_Chat()
        {
            try
            {
                // Shallow() asks only for the child keys of chat_data, not the messages
                // themselves.
                Pre_Message_List = (await Task.Run(async () =>
                      (await Client1.Child(Chat_MasterNode)
                     .Child($"{App.clientdetails.appid}_{this.Course_Id}")
                     .Child(Chat_Node_1To1)
                     .Child("chat_data")
                      .Shallow()
                      .OnceAsync<bool>()))).ToList();

                // Reads each child of the user's status record as a key and string value, so
                // interact and joined_at can be picked out by key.
                List<FirebaseObject<string>> Pre_Message_List_name_data = (await Task.Run(async () =>
                       (await Client1.Child(Chat_MasterNode)
                      .Child(Chat_Node)
                      .Child(Chat_Node_Status_Update)
                      .Child(ID).OnceAsync<string>()))).ToList();

                FirebaseObject<string> interact_data = Pre_Message_List_name_data.Where(x => x.Key == "interact").FirstOrDefault();
                FirebaseObject<string> joined_at_data = Pre_Message_List_name_data.Where(x => x.Key == "joined_at").FirstOrDefault();

                if (interact_data != null)
                {
                    // interact becomes true only when the stored value is exactly "1". A missing,
                    // null or other value gives false.
                    interact = interact_data.Object == null ? false : interact_data.Object == "1" ? true : false;
                }
                else
                {
                    interact = false;
                }

                // The stored joined_at is kept only when interact is also present. Otherwise
                // joined_at is the current server time shifted back 5 h 30 min, as message dates
                // are.
                if (joined_at_data != null && interact_data != null)
                {
                    this.joined_at = joined_at_data.Object;
                }
                else
                {
                    this.joined_at = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds().ToString();
                }

                // ??= subscribes only when no subscription exists, so repeated calls after sends
                // don't add listeners.
                Subscribe_Live1 ??= Client1.Child(Chat_MasterNode)
                    .Child($"{App.clientdetails.appid}_{this.Course_Id}")
                    .Child(Chat_Node_1To1)
                    .Child("chat_data").AsObservable<MessageToSend>()
                    .Subscribe(message =>
                    {
                        // Delete events are skipped, so a removed message keeps its bubble until
                        // the control is rebuilt.
                        if (message.EventType != FirebaseEventType.Delete)
                        {
                            Set_Message(message);

                            // Convert.ToInt32 of a null message_id gives 0, which resets the
                            // counter to 0.
                            countmessage = Convert.ToInt32(message.Object.message_id);
                        }
                    });



                // Runs on every call, including after each send, so the status record is rewritten
                // as online each time.
                Update_Status(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Turns one Firebase event into a queued display entry. Only the six types listed are
        /// queued, and any other type is dropped. A failure in one message loses only that message,
        /// because the catch below swallows it.
        /// </summary>
        private void Set_Message(FirebaseObject<MessageToSend> message)
        {
            try
            {
                // The counter follows every incoming message, including ones that arrive out of
                // order.
                countmessage = Convert.ToInt32(message.Object.message_id);
                string text_message_date;
                DateTimeOffset timeEnd;

                // Example key "-Ab-c": a text message gets Name "Ab-c" (first character removed),
                // while the other types get "Abc" (all dashes removed). Already_Added_Messages
                // compares these Names.
                if (message.Object.type == "text")
                {
                    // Name is what Already_Added_Messages compares, so it decides whether a bubble
                    // is a duplicate.
                    text_message_date = message.Key.Substring(1);
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_date,
                        message_id = message.Object.message_id,
                        pin = message.Object.id == ID ? message.Object.pin : "0",
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    // The entry is added and the timer started under the same lock the tick uses
                    // for sorting.
                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }


                else if (message.Object.type == "pdf")
                {
                    // For every type except text, pin is copied as sent, while text messages from
                    // others always show pin "0".
                    string text_message_Display = message.Key.Replace("-", "");
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_Display,
                        message_id = message.Object.message_id,
                        pin = message.Object.pin,
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }

                else if (message.Object.type == "audio")
                {
                    string text_message_Display = message.Key.Replace("-", "");
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_Display,
                        message_id = message.Object.message_id,
                        pin = message.Object.pin,
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }

                else if (message.Object.type == "url")
                {
                    string text_message_Display = message.Key.Replace("-", "");
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_Display,
                        message_id = message.Object.message_id,
                        pin = message.Object.pin,
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }

                else if (message.Object.type == "image")
                {
                    string text_message_Display = message.Key.Replace("-", "");
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_Display,
                        message_id = message.Object.message_id,
                        pin = message.Object.pin,
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }
                else if (message.Object.type == "reply")
                {
                    string text_message_Display = message.Key.Replace("-", "");
                    timeEnd = Parse_Date_Time(message.Object.date.ToString());
                    MessageDisplayerInfo message_todisplay_in_stack_panel = new MessageDisplayerInfo
                    {
                        UserID = message.Object.id,
                        UserName = message.Object.name,
                        Message = message.Object.message,
                        Self_Message = message.Object.id == ID ? true : false,
                        UserImage = Properties.Settings.Default.User_Profile,
                        date = timeEnd.ToString("MMM dd, yyyy, hh:mm tt"),
                        Name = text_message_Display,
                        message_id = message.Object.message_id,
                        pin = message.Object.pin,
                        type = message.Object.type,
                        reply_Content = message.Object.reply_Content,
                        reply_Id = message.Object.reply_Id,
                        reply_Image = message.Object.reply_Image,
                        reply_Time = message.Object.reply_Time
                    };

                    lock (Live_LOCK)
                    {
                        Message_List.Add(message_todisplay_in_stack_panel);
                        LiveTimerJerry += (LiveTimerJerry - LiveTimerTom < 2) ? 1 : 0;
                        LiveMessageSettingTimer.Start();
                    }
                    Increase_Chat_Unread_Count();
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void Increase_Chat_Unread_Count()
        {
        }


        /// <summary>
        /// Tries each format in order and returns the first success. An all-digit string is epoch
        /// milliseconds plus 5 h 30 min. The exact patterns use the invariant culture and need AM
        /// or PM. If nothing matches, the current App.Server_Time is returned.
        /// </summary>
        private DateTimeOffset Parse_Date_Time(string Date_Time)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            DateTimeOffset timeEnd;

            // Example: "3600000" is one hour after the epoch, and the result is 6 h 30 min after
            // the epoch at offset zero.
            if (long.TryParse(Date_Time, out long Str_one))
            {
                DateTimeOffset ukt = DateTimeOffset.FromUnixTimeMilliseconds(Str_one);
                ukt = ukt.AddHours(5);
                return ukt.AddMinutes(30);
            }

            // Single-letter d, h and m accept one or two digits when parsing. The six patterns
            // cover a comma or no comma after the day, a comma or no comma before the time, and
            // ":" or "." between hour and minute.
            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d, yyyy, h:m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d, yyyy, h.m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d, yyyy h:m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d, yyyy h.m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d,yyyy h:m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            if (DateTimeOffset.TryParseExact(Date_Time, "MMM d,yyyy h.m tt", culture, DateTimeStyles.None, out timeEnd))
            {
                return timeEnd;
            }

            // This fallback uses the current culture, unlike the exact patterns above.
            if (DateTimeOffset.TryParse(Date_Time, out timeEnd))
            {
                return timeEnd;
            }

            // An unreadable date sorts as "now", so it lands among the newest messages.
            return App.Server_Time;
        }


        /// <summary>
        /// Client1 must exist before Load_Subscribe_Chat runs, so the order of these steps matters.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Client1 = new FirebaseClient(BasePath);
                LiveMessageSettingTimer.Tick += LiveMessageSettingTimer_Tick;
                LiveMessageSettingTimer.Interval = TimeSpan.FromSeconds(1);
                // Load_Subscribe_Chat is async void, so Loaded returns before the history and the
                // subscription arrive.
                Load_Subscribe_Chat();

            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Leaving the room (another course picked, or another page) ends its subscription and
        /// marks the user offline, as Chat_Control.Dispose_Objects does for the live chat.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Subscribe_Live1 != null)
            {
                Subscribe_Live1.Dispose();
                Subscribe_Live1 = null;
            }
            // Update_Status is async void and not awaited, so the offline write may still be
            // running after the control is unloaded.
            Update_Status(false);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread, so the Dispatcher.Invoke calls below execute inline. Bubbles are
        /// only ever appended to Chat_Holder, so the sort decides the order only within the batch
        /// being added, and a late message with an earlier time still goes to the bottom.
        /// </summary>
        private void LiveMessageSettingTimer_Tick(object sender, EventArgs e)
        {
            LiveMessageSettingTimer.Stop();

            // date holds the display text "MMM dd, yyyy, hh:mm tt". The first exact pattern in
            // Parse_Date_Time reads it back, so ordering is only to the minute. OrderBy is stable,
            // so messages in the same minute keep their arrival order.
            // Under Live_LOCK, as the subscription thread adds to the list under it.
            lock (Live_LOCK)
            {
                Message_List = Message_List.OrderBy(Sorting_Message => Parse_Date_Time(Sorting_Message.date)).ToList();
            }

            // Reaching the else branch needs a tick with an empty list. Since only Set_Message
            // starts the timer, the "no messages" label is otherwise left as the XAML sets it.
            if (Message_List.Count > 0)
            {
                No_messages.Visibility = Visibility.Collapsed;

                // (Count - count) + i equals i, so this walks every entry of the sorted list on
                // each tick.
                int count = Message_List.Count;

                for (int i = 0; i < count; i++)
                {
                    MessageDisplayerInfo message;

                    message = this.Message_List[(this.Message_List.Count - count) + i];

                    // "text" messages fall to the default case. Set_Message queues only the six
                    // known types, so default never sees an unknown type from there.
                    switch (message.type)
                    {
                        case "pdf":
                            this.Dispatcher.Invoke(() =>
                            {
                                // Skips entries that already have a bubble. This check is what
                                // keeps the full walk from duplicating bubbles.
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    Chat_pdf_displayer pdf_message = new Chat_pdf_displayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    // The sender's own messages align right and everyone else's
                                    // align left, and the same rule is used for every type.
                                    pdf_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    pdf_message.Margin = new Thickness(10, 0, 10, 0);
                                    pdf_message.openpdffile += openpdf_file;
                                    Grid pdf_grid = new Grid();
                                    pdf_grid.Margin = new Thickness(0, 5, 0, 5);
                                    pdf_grid.Children.Add(pdf_message);
                                    // The Name is recorded before the bubble is added, so a
                                    // repeated entry later in the same walk is skipped.
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(pdf_grid);
                                    // Scrolls after every bubble, so the view ends at the newest
                                    // one added.
                                    Chat_Holder_Scroll.ScrollToEnd();

                                }
                            });
                            break;
                        case "image":
                            this.Dispatcher.Invoke(() =>
                            {
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    Chat_image_displayer image_message = new Chat_image_displayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    image_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    image_message.Margin = new Thickness(10, 0, 10, 0);
                                    image_message.image_rply += Message_Displayer_image_rply;
                                    Grid pdf_grid = new Grid();
                                    pdf_grid.Margin = new Thickness(0, 5, 0, 5);
                                    pdf_grid.Children.Add(image_message);
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(pdf_grid);
                                    Chat_Holder_Scroll.ScrollToEnd();

                                }
                            });
                            break;
                        case "audio":
                            this.Dispatcher.Invoke(() =>
                            {
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    Chat_audioPlayer audio_message = new Chat_audioPlayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    audio_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    audio_message.Margin = new Thickness(10, 0, 10, 0);
                                    // The whole MessageDisplayerInfo is kept on Tag for audio
                                    // bubbles.
                                    audio_message.Tag = message;
                                    // The menu appears only when App.isPinEnable is "1" and the
                                    // message is the user's own. Any other value of
                                    // App.isPinEnable leaves the menu as the player sets it.
                                    if (App.isPinEnable == "1")
                                    {
                                        audio_message.menu_button.Visibility = Visibility.Visible;
                                    }
                                    if (App.isPinEnable == "0")
                                    {
                                        audio_message.menu_button.Visibility = Visibility.Collapsed;
                                    }
                                    if (!message.Self_Message)
                                    {
                                        audio_message.menu_button.Visibility = Visibility.Collapsed;
                                    }

                                    Grid music_grid = new Grid();
                                    music_grid.Margin = new Thickness(0, 5, 0, 5);
                                    // Audio rows get a fixed 70 height. Other rows size to their
                                    // content.
                                    music_grid.Height = 70;
                                    music_grid.Children.Add(audio_message);
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(music_grid);
                                    Chat_Holder_Scroll.ScrollToEnd();

                                }
                            });
                            break;
                        case "url":
                            this.Dispatcher.Invoke(() =>
                            {
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    Chats_weblink_displayer preview_weblink_message = new Chats_weblink_displayer(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    preview_weblink_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    preview_weblink_message.Margin = new Thickness(10, 0, 10, 0);
                                    preview_weblink_message.openWebViewURL += Message_WebLinkClick;
                                    Grid pdf_grid = new Grid();
                                    pdf_grid.Margin = new Thickness(0, 5, 0, 5);
                                    pdf_grid.Children.Add(preview_weblink_message);
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(pdf_grid);
                                    Chat_Holder_Scroll.ScrollToEnd();

                                }
                            });
                            break;
                        case "reply":
                            this.Dispatcher.Invoke(() =>
                            {
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    MessageReply_UserControl preview_weblink_message = new MessageReply_UserControl(message.UserName, message.date, message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    preview_weblink_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    preview_weblink_message.Margin = new Thickness(10, 0, 10, 0);
                                    preview_weblink_message.Reply_Message_Click_event += Message_Displayer_Reply_Message_Click;
                                    preview_weblink_message.Reply_Click += Message_Displayer_Reply_Click;
                                    Grid pdf_grid = new Grid();
                                    pdf_grid.Margin = new Thickness(0, 5, 0, 5);
                                    pdf_grid.Children.Add(preview_weblink_message);
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(pdf_grid);
                                    Chat_Holder_Scroll.ScrollToEnd();

                                }
                            });
                            break;
                        default:
                            this.Dispatcher.Invoke(() =>
                            {
                                if (!Already_Added_Messages.Any(x => x == message.Name))
                                {
                                    Chat_message_displayer simple_message = new Chat_message_displayer(message.UserName, message.date,
                                        message.Message, message.Self_Message, message.Name, message.pin, message.UserID, message);
                                    simple_message.Replyclick += Message_Displayer_Replyclick;
                                    simple_message.HorizontalAlignment = message.Self_Message ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                                    simple_message.Margin = new Thickness(10, 0, 10, 0);
                                    Grid grid = new Grid();
                                    grid.Margin = new Thickness(0, 5, 0, 5);
                                    grid.Children.Add(simple_message);
                                    Already_Added_Messages.Add(message.Name);
                                    Chat_Holder.Children.Add(grid);
                                    Chat_Holder_Scroll.ScrollToEnd();
                                }
                            });
                            break;
                    }
                }
            }
            else
            {
                // Shown only when a tick finds the list empty.
                No_messages.Visibility = Visibility.Visible;
            }

        }

        private void Message_Displayer_image_rply(object sender, EventArgs e)
        {

            var x = sender as Chat_image_displayer;
            if (x != null)
            {

                var Msginfo = x.Tag as MessageDisplayerInfo;
                if (Msginfo != null)
                {
                    // image_url is set here before LoadImageFromURL runs, because FileName builds
                    // the cache path from image_url and not from the URL argument.
                    rep_Id = Msginfo.message_id;
                    image_url = Msginfo.Message;
                    var uri = new Uri(Msginfo.Message);
                    replyMess.Text = System.IO.Path.GetFileName(uri.LocalPath);
                    rep_Image = Msginfo.Message;


                }

                this.attached_image.Visibility = Visibility.Collapsed;
                this.imagerply.Visibility = Visibility.Visible;
                // A failed download returns null, which leaves the preview empty instead of
                // throwing.
                imagerply.Source = LoadImageFromURL(image_url);
                replyTime.Text = Msginfo.date;
            }
            replies.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Starts a reply to a reply bubble. rep_Image is cleared and the image preview is hidden,
        /// so the outgoing reply carries only the quoted text.
        /// </summary>
        private void Message_Displayer_Reply_Click(object sender, EventArgs e)
        {

            var x = sender as MessageReply_UserControl;
            if (x != null)
            {

                var Msginfo = x.Tag as MessageDisplayerInfo;
                if (Msginfo != null)
                {
                    rep_Id = Msginfo.message_id;
                    rep_Image = "";

                }
                this.attached_image.Visibility = Visibility.Collapsed;
                this.imagerply.Visibility = Visibility.Collapsed;
                // A non-empty replyMess is what makes the next text send go out as type "reply".
                replyMess.Text = Msginfo.Message;
                replyTime.Text = Msginfo.date;
            }
            replies.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Jumps to the message a reply quotes, by matching the reply's reply_Id against each
        /// bubble's message_id.
        /// </summary>
        private void Message_Displayer_Reply_Message_Click(object sender, EventArgs e)
        {
            var x = sender as MessageReply_UserControl;
            if (x != null)
            {
                var Msginfo = x.Tag as MessageDisplayerInfo;
                try
                {
                    string fetchid = Msginfo.reply_Id;
                    // The quoted message is the wrapper Grid whose bubble has reply_Id as its
                    // message id. When none has, offsetCalc throws and the catch below ignores it.
                    UIElement test = Chat_Holder.Children.OfType<Grid>().FirstOrDefault(g => g.Children.OfType<Chat_Bubble>().Any(b => b.msgInfo.message_id == fetchid));
                    // offsetCalc gives the child index, and scrolltosearchresult turns that index
                    // into a pixel offset.
                    double a = offsetCalc(test);
                    scrolltosearchresult(Convert.ToInt32(a));

                }
                catch
                {

                }


            }
        }

        /// <summary>
        /// Returns the position of the element among Chat_Holder's children, not a pixel offset.
        /// For example, the third row returns 2.
        /// </summary>
        private double offsetCalc(UIElement desiredElement)

        {
            for (int i = 0; i <= Chat_Holder.Children.Count; i++)

            {

                if (Chat_Holder.Children[i] == desiredElement)


                {

                    return i;


                }


            }

            // -1 falls outside the range scrolltosearchresult accepts, so it causes no scroll.
            return -1;

        }
        /// <summary>
        /// Starts a reply to a plain text bubble, with the same effect on the reply state as
        /// Message_Displayer_Reply_Click.
        /// </summary>
        private void Message_Displayer_Replyclick(object sender, EventArgs e)
        {

            var x = sender as Chat_message_displayer;
            if (x != null)
            {

                var Msginfo = x.Tag as MessageDisplayerInfo;
                if (Msginfo != null)
                {
                    rep_Id = Msginfo.message_id;
                    rep_Image = "";

                }
                this.attached_image.Visibility = Visibility.Collapsed;
                this.imagerply.Visibility = Visibility.Collapsed;
                replyMess.Text = Msginfo.Message;
                replyTime.Text = Msginfo.date;
            }
            replies.Visibility = Visibility.Visible;
        }



        string FileName
        {
            // The cache file is the last URL segment plus ".jpg" under
            // LocalApplicationData\WelneNia. Two URLs ending in the same segment share one cache
            // file.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + "WelneNia" + "\\" + Path.GetFileName(image_url.Split('/').Last()) + ".jpg"; }
        }
        /// <summary>
        /// Downloads URL to the cache file only when that file is missing, then loads the bitmap
        /// from the file. A later call for a URL whose last segment is the same reuses the cached
        /// file without downloading.
        /// </summary>
        private BitmapImage LoadImageFromURL(string URL)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // The check and the download both use FileName, which depends on image_url.
                    // The URL argument is only the download source.
                    if (!File.Exists(FileName))
                    {
                        FileInfo fi = new FileInfo(FileName);
                        if (!fi.Directory.Exists)
                        {
                            fi.Directory.Create();
                        }
                        // DownloadFile creates or overwrites the file at FileName. The directory
                        // is created first because DownloadFile does not create it.
                        wc.DownloadFile(URL, FileName);
                    }

                    BitmapImage src = new BitmapImage();
                    src.BeginInit();
                    src.UriSource = new Uri(FileName);
                    src.EndInit();

                    return src;
                }
            }
            catch (Exception ioe)
            {
                // Any failure, whether network, file or decode, yields null.
                return null;
            }
        }
        public event EventHandler On_openWebViewLink;
        /// <summary>
        /// Hands a link to the host. The URL and name travel through App.link_Name and
        /// App.chat_message_Link_URL, because the event passes on the original EventArgs.
        /// </summary>
        private void Message_WebLinkClick(object sender, EventArgs e)

        {
            string url_To_be_Passed = (sender as WebViewDisplayer).Message.Text;
            App.link_Name = (sender as WebViewDisplayer).msgInfo.Name;
            App.chat_message_Link_URL = url_To_be_Passed;

            // The static fields are set even when no one subscribes to the event.
            if (this.On_openWebViewLink != null)
            {
                this.On_openWebViewLink(this, e);
            }
        }

        public event EventHandler On_savepdf;

        private void Send_btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Send_Message();
        }

        /// <summary>
        /// Works like Message_WebLinkClick. The PDF's URL and name go into App.chat_message_PDF_URL
        /// and App.pdf_Name, and then On_savepdf is raised.
        /// </summary>
        private void openpdf_file(object sender, EventArgs e)
        {
            string url = (sender as Chat_pdf_displayer).pdfurl;
            App.pdf_Name = (sender as Chat_pdf_displayer).msgInfo.Name;
            App.chat_message_PDF_URL = url;
            if (On_savepdf != null)
            {
                On_savepdf(this, e);
            }
        }

        /// <summary>
        /// Enter sends, but the key is not marked handled, so the TextBox still receives it.
        /// </summary>
        private void Message_Composer_PreviewKeyDown_1(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Is_Typing = true;

            if (e.Key == Key.Enter)
            {
                Send_Message();
            }
        }

        private void Message_Composer_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Is_Typing = false;
        }

        string selectedImagePath;
        /// <summary>
        /// Sends nothing when the composer is blank, even if a file is selected. Picking a file
        /// puts its name in the composer, so the file is sent only while some text remains there.
        /// </summary>
        private async void Send_Message()
        {
            // Check if there is something to send
            if (string.IsNullOrWhiteSpace(Message_Composer.Text.Trim()))
                return;

            // If there is a file selected, upload it
            if (!string.IsNullOrEmpty(selectedImagePath))
            {
                string fileExtension = Path.GetExtension(selectedImagePath).ToLower();
                // When a file is selected, the composer text is not sent. The upload builds its
                // own message carrying the file's link.
                await UploadFileToS3(selectedImagePath, fileExtension); // Upload the selected file to S3
                selectedImagePath = null; // Reset after uploading
            }
            else
            {
                // Otherwise, send the text message
                string Message = Message_Composer.Text;
                // The worker receives a copy of the text, so clearing the composer on the next
                // line does not affect it.
                Message_Sending_Worker.RunWorkerAsync(Message);
                Message_Composer.Text = "";
            }
        }

        string file_Name;
        /// <summary>
        /// Uploads the file to S3 under {appid}/Upload_Image_To_Firebase/{ID}/{file_Name}, then
        /// posts a pdf or image message whose text is the CloudFront link. The key uses only the
        /// file name, so a second upload of a file with the same name by the same user is stored
        /// under the same key.
        /// </summary>
        private async Task<string> UploadFileToS3(string selectedImagePath, string fileType)
        {
            // Check if the internet connection is available
            if (!Helper.Check_Internet_Connection())
            {
                MessageBox.Show("Internet connection is lost. Please check your internet connection and try again.", "Information");
                return null; // Exit the method if there's no internet connection
            }

            // Check if the selected file exists before attempting upload
            if (!File.Exists(selectedImagePath))
            {
                MessageBox.Show("The selected file does not exist. Please check the file path and try again.", "Error");
                return null; // Exit if the file doesn't exist
            }

            // Define the AWS S3 region where the bucket is located
            RegionEndpoint bucketRegion = App.clientdetails.S3_Region;

            // Define the S3 bucket details
            string bucketName = App.clientdetails.Bucket_Name;

            // Define the AWS Cognito Identity Pool ID
            string identityPoolId = App.clientdetails.Cognito_ID;

            // Define the key (path) where the file will be stored in the S3 bucket
            string fileKey = $"{App.clientdetails.appid}/Upload_Image_To_Firebase/{this.ID}/{file_Name}";

            try
            {
                // Set up the AWS Cognito Identity
                var cognitoCredentials = new CognitoAWSCredentials(identityPoolId, bucketRegion);

                using (var s3Client = new AmazonS3Client(cognitoCredentials, bucketRegion))
                {
                    // ".pdf" maps to application/pdf, ".png" to image/png, and every other
                    // extension, ".jpg" included, to image/jpeg.
                    var uploadRequest = new PutObjectRequest
                    {
                        BucketName = bucketName,
                        Key = fileKey,
                        FilePath = selectedImagePath, // Path of the local file to upload
                        ContentType = fileType == ".pdf" ? "application/pdf" : fileType == ".png" ? "image/png" : "image/jpeg" // Set appropriate content type for PDF or image
                    };

                    // Upload the file to S3
                    var response = await s3Client.PutObjectAsync(uploadRequest);
                    // Only HTTP 200 posts a message. Any other status shows an error and returns
                    // null.
                    if (response.HttpStatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string cloudFrontDomain = App.clientdetails.CloudFront_URL;
                        // The link is built from the CloudFront domain and the same key, not from
                        // the S3 bucket address.
                        string cloudFrontUrl = "https://" + cloudFrontDomain + "/" + fileKey;

                        // This record leaves reply_Image and reply_Time unset, unlike text
                        // messages, and ".pdf" is the only extension posted as type "pdf".
                        var Message_to_be_sent = new MessageToSend
                        {
                            id = ID, // Your user ID
                            message = cloudFrontUrl, // CloudFront URL of the uploaded file
                            is_active = "1",
                            name = Name, // The name of the sender
                            type = fileType == ".pdf" ? "pdf" : "image", // The type of the file (pdf or image)
                            date = App.Server_Time.AddHours(-5).AddMinutes(-30).ToUnixTimeMilliseconds(), // Server time in milliseconds, shifted as for a text message
                            profile_picture = Properties.Settings.Default.User_Profile, // Profile picture
                            platform = "3",
                            course_id = Course_Id, // Course ID
                            isplaying = false,
                            reply_Content = string.IsNullOrEmpty(replyMess.Text) ? "" : replyMess.Text, // Reply content from the UI
                            reply_Id = string.IsNullOrEmpty(replyMess.Text) ? "" : rep_Id, // Reply ID
                            message_id = (++countmessage).ToString() // Message ID: the next after countmessage, as for a text message
                        };

                        // Send the message
                        SendMessage(Message_to_be_sent);
                        // Clear the selected image path and reset the input field
                        selectedImagePath = null;
                        // The composer is cleared only after a successful upload, so on failure
                        // the file name stays and the user can press send again.
                        Message_Composer.Text = "";
                        return cloudFrontUrl;

                    }
                    else
                    {
                        MessageBox.Show("Failed to upload the file. Please try again.", "Upload Error");
                        return null;
                    }
                }
            }
            catch (AmazonS3Exception ex)
            {
                MessageBox.Show($"AWS S3 Upload Error: {ex.Message}. Please check your AWS configuration or try again later.", "S3 Upload Error");
                // App.upload_check is set to false on S3 errors and unexpected errors, but not on
                // file or directory errors.
                App.upload_check = false;
                return null;
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show($"File not found: {ex.Message}. Please check the file path and try again.", "File Error");
                return null;
            }
            catch (DirectoryNotFoundException ex)
            {
                MessageBox.Show($"Directory error: {ex.Message}. Please check the local directory and try again.", "Directory Error");
                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}. Please try again.", "Error");
                App.upload_check = false;
                return null;
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }


        private void Upload_PDF_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Upload_Audio_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Upload_Image_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the upload options. UserControl_MouseDown_1 closes them again.
        /// </summary>
        private void attached_image_MouseDown(object sender, MouseButtonEventArgs e)
        {

            UploadOptionsPopup.IsOpen = true; // Show the popup when attached_image is clicked
        }

        private void UserControl_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Any click whose original source is not the attach icon closes the popup.
            if (UploadOptionsPopup.IsOpen && e.OriginalSource != attached_image) // If popup is open and click is outside
            {
                UploadOptionsPopup.IsOpen = false; // Close the popup
            }
        }

        /// <summary>
        /// Opens the image's context menu with the image's own DataContext. An image without a
        /// context menu throws, and the catch ignores it.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image s = sender as Image;

                if (s != null)
                {
                    s.ContextMenu.DataContext = s.DataContext;
                    s.ContextMenu.IsOpen = true;
                }
            }
            catch
            {

            }
        }

        public Attached_Menu attached_menu_control;
        /// <summary>
        /// The Attached_Menu lives inside the context menu's template, so it can only be found
        /// after that menu has loaded.
        /// </summary>
        private void Attached_Context_Menu_Loaded(object sender, RoutedEventArgs e)
        {
            ControlTemplate ct;

            ct = (this.Attached_Context_Menu).Template;

            this.attached_menu_control = (Attached_Menu)ct.FindName("Attached_Menu", this.Attached_Context_Menu);

            attached_menu_control.Visibility = Visibility.Visible;
            // Removing the handlers before adding them keeps one handler of each when Loaded fires
            // more than once.
            attached_menu_control.Image_upload_Click -= Attached_menu_control_Image_upload_Click;
            attached_menu_control.Pdf_upload_Click -= Attached_menu_control_Pdf_upload_Click;
            attached_menu_control.Image_upload_Click += Attached_menu_control_Image_upload_Click;
            attached_menu_control.Pdf_upload_Click += Attached_menu_control_Pdf_upload_Click;
        }

        /// <summary>
        /// Picking a PDF only stores its path and puts its name in the composer. The upload happens
        /// on the next send.
        /// </summary>
        private void Attached_menu_control_Pdf_upload_Click(object sender, EventArgs e)
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "PDF Files (*.pdf)|*.pdf"; // Filter for PDFs

            // Show the dialog and get the result
            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                // selectedImagePath is what Send_Message tests to choose an upload over a text
                // send.
                selectedImagePath = openFileDialog.FileName;
                file_Name = System.IO.Path.GetFileName(selectedImagePath);
                Message_Composer.Text = file_Name;
            }
        }

 

        /// <summary>
        /// Same as the PDF picker, but for .jpg and .png files.
        /// </summary>
        private async void  Attached_menu_control_Image_upload_Click(object sender, EventArgs e)
        {

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image Files (*.jpg;*.png)|*.jpg;*.png";


            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                selectedImagePath = openFileDialog.FileName;
                file_Name = System.IO.Path.GetFileName(selectedImagePath);
                Message_Composer.Text = file_Name;

            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Resets the reply state. An empty replyMess makes the next send "text" and drops any
        /// earlier rep_Id and rep_Image from it.
        /// </summary>
        private void cross_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            replies.Visibility = Visibility.Collapsed;
            replyMess.Text = "";
            replyTime.Text = "";
            attached_image.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Turns a child index into a scroll offset by adding up the heights of the rows above it.
        /// </summary>
        private void scrolltosearchresult(int index)
        {
            double offset = 0;

            // Indexes outside the range, such as -1 from offsetCalc, leave the scroll position
            // unchanged.
            if (index >= 0 && index < Chat_Holder.Children.Count)
            {
                UIElement desiredElement = Chat_Holder.Children[index];

                for (int i = 0; i < Chat_Holder.Children.Count; i++)
                {
                    if (Chat_Holder.Children[i] == desiredElement)
                    {
                        if (index == 0)
                        {
                            break;
                        }
                        break;
                    }

                    // RenderSize leaves out margins, so 10 adds the 5-pixel top and bottom margin
                    // of each wrapper Grid. Example: for index 2 with row heights 40 and 70, the
                    // offset is (40 + 10) + (70 + 10) = 130.
                    offset += Chat_Holder.Children[i].RenderSize.Height + 10;
                }
                // Index 0 leaves the offset at 0, which scrolls to the top.
                Chat_Holder_Scroll.ScrollToVerticalOffset(offset);
            }

        }


        public void Image_click()
        {
            
        
        }

    }
}
