/*
 * Plain data holders for poll submissions and updates, upvote requests and reaction messages, with
 * string properties only and no logic.
 */
namespace WelneNia.Controls
{
    public class Poll_SubmitData1
    {
        public string name { get; set; }
        public string answer { get; set; }
        public string timeleft { get; set; }
        public string id { get; set; }
    }
    public class PollUpdate
    {
        public string type { get; set; }
        public string poll_id { get; set; }
        public string attempted { get; set; }
        public string user_id { get; set; }
        /// <summary>
        /// Held as text like every field here, so any countdown arithmetic must parse it first.
        /// </summary>
        public string timeleft { get; set; }
        public string name { get; set; }
        public string video_id { get; set; }
        /// <summary>
        /// Same name as in SendUpvotesData, so a value can be carried across by name.
        /// </summary>
        public string upvoted_key { get; set; }
    }
    public class GetUpvotesData
    {
        public string user_id { get; set; }
        public string video_id { get; set; }
    }
    public class SendUpvotesData
    {
        public string user_id { get; set; }
        public string video_id { get; set; }
        public string upvoted_key { get; set; }
    }

    public class ReactionMessage
    {
        public string type { get; set; }
        public string message { get; set; }
    }
}
