// Area 3 models: chat messages, presence, Q&A doubts and poll socket messages.
using System.Collections.Generic;

namespace WelneNia.Models
{
    /// <summary>
    /// date is a long here but a string on MessageDisplayerInfo, so filling one model from the
    /// other means converting it. The reply_ fields carry the message being replied to.
    /// </summary>
    public class MessageToSend
    {
        public string id { get; set; }
        public string message { get; set; }
        public string is_active { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string profile_picture { get; set; }
        public string platform { get; set; }
        public string course_id { get; set; }
        public string UserName { get; set; }
        public string pin { get; set; }
        public string firebase_id { get; set; }
        public string reply_Content { get; set; }
        public string reply_Id { get; set; }
        public string message_id { get; set; }
        public string reply_Image { get; set; }
        public string reply_Time { get; set; }
        public long date { get; set; }
        /// <summary>
        /// A bool, so it defaults to false rather than null.
        /// </summary>
        public bool isplaying { get; set; }
    }

    /// <summary>
    /// Self_Message defaults to false and dateAgo to 0 until set. Every other field is a string.
    /// </summary>
    public class MessageDisplayerInfo
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }
        public string UserImage { get; set; }
        public string date { get; set; }
        public string Name { get; set; }
        public string pin { get; set; }
        public string type { get; set; }
        public string message_id { get; set; }
        public string reply_Content { get; set; }
        public string reply_Id { get; set; }
        public string reply_Image { get; set; }
        public string reply_Time { get; set; }
        public bool Self_Message { get; set; }
        public long dateAgo { get; set; }
    }

    public class Chatting_Status_Update
    {
        public string id { get; set; }
        public string name { get; set; }
        public string online { get; set; }
        public string profile_picture { get; set; }
        public string type { get; set; }
        public string mobile { get; set; }
        public string interact { get; set; }
        /// <summary>
        /// The only numeric field on this model; online is text.
        /// </summary>
        public long joined_at { get; set; }
    }

    /// <summary>
    /// Adds no members; only the type differs from Chatting_Status_Update, and an instance can be
    /// used wherever the base is expected.
    /// </summary>
    public class Chatting_Status_Update_online : Chatting_Status_Update
    {
    }

    /// <summary>
    /// Same shape as the base, like the online subclass above.
    /// </summary>
    public class Chatting_Status_Update_Offline : Chatting_Status_Update
    {
    }

    public class websocket_Qns_Upvotes_Data
    {
        public string state { get; set; }
        /// <summary>
        /// Null until set.
        /// </summary>
        public List<Datum1> data { get; set; }
    }

    public class Datum1
    {
        public string key { get; set; }
        public string question { get; set; }
        public string name { get; set; }
        public string image { get; set; }
        /// <summary>
        /// upvotes and is_upVoted are strings, so counts need parsing and the flag is compared as
        /// text.
        /// </summary>
        public string upvotes { get; set; }
        public string is_upVoted { get; set; }
    }

    public class UpvotesPositiveResponseFromServer
    {
        public string message { get; set; }
    }

    /// <summary>
    /// Uses capitalised names apart from key; TimeLeft is text.
    /// </summary>
    public class Poll_SubmitData
    {
        public string Name { get; set; }
        public string Answer { get; set; }
        public string TimeLeft { get; set; }
        public string Id { get; set; }
        public string key { get; set; }
    }
}

namespace WelneNia.Models.websocket_Poll_Model
{
    public class Message
    {
        public string id { get; set; }
        public string video_id { get; set; }
        public string question { get; set; }
        public string option_1 { get; set; }
        public string option_2 { get; set; }
        public string option_3 { get; set; }
        public string option_4 { get; set; }
        public string answer { get; set; }
        public string my_answer { get; set; }
        public string attempt_1 { get; set; }
        public string attempt_2 { get; set; }
        public string attempt_3 { get; set; }
        public string attempt_4 { get; set; }
        public string status { get; set; }
        public string disable_result { get; set; }
        /// <summary>
        /// delay defaults to 0, while the nullable valid_till stays null when not set, so a missing
        /// value can be told apart from 0.
        /// </summary>
        public long delay { get; set; }
        public long? valid_till { get; set; }
    }

    /// <summary>
    /// Carries the message directly beside a type string, while websocket_Poll_Data nests the same
    /// Message one level deeper as data.message.
    /// </summary>
    public class websocket_Poll_DataNew
    {
        public string type { get; set; }
        public Message message { get; set; }
    }

    public class websocket_Poll_Data
    {
        public websocket_Poll_Message_Data data { get; set; }
    }

    public class websocket_Poll_Message_Data
    {
        public Message message { get; set; }
    }

    public class websocket_Poll_Data_Leader
    {
        /// <summary>
        /// LeaderBoardModals resolves to WelneNia.Models.LeaderBoardModals, so these entries are
        /// the same leadData type as the leaderboard rows.
        /// </summary>
        public List<LeaderBoardModals.leadData> data { get; set; }
    }
}
