// Area 2 models: API response data for courses, content, tests, live videos, coupons and the player side panel.
using System.Collections.Generic;

namespace WelneNia.Models
{
    /// <summary>
    /// The count comes as text, so numeric comparisons need parsing first.
    /// </summary>
    public class Is_Coupon_Available_Responce_Params
    {
        public string total_assigned_coupon { get; set; }
    }

    public class Master_web_data
    {
        public string domain { get; set; }
    }

    public class Resource_Meta_Info
    {
        public string link { get; set; }
    }

    /// <summary>
    /// marks and total_marks are strings, so they must be parsed before any arithmetic.
    /// </summary>
    public class Subjective_test_Model
    {
        public string solutions { get; set; }
        public string test_series_name { get; set; }
        public string marks { get; set; }
        public string total_marks { get; set; }
        /// <summary>
        /// Null unless assigned, since there is no initializer.
        /// </summary>
        public Discussion_Video discussion_video { get; set; }
    }

    public class Discussion_Video
    {
        public string id { get; set; }
        public string file_url { get; set; }
    }

    public class subjective_video_data
    {
        public string video { get; set; }
    }

    /// <summary>
    /// Shares many same-named string fields with Content_Item (state, attempt, question, answers,
    /// test_type and others). Dates are kept as the text received.
    /// </summary>
    public class Test_Series_Data
    {
        public string id { get; set; }
        public string course_id { get; set; }
        public string set_type { get; set; }
        public string test_series_name { get; set; }
        public string title { get; set; }
        public string state { get; set; }
        public string is_reattempt { get; set; }
        public string result_date { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string attempt { get; set; }
        public string question { get; set; }
        public string answers { get; set; }
        public string answers_by_student { get; set; }
        public string upload_allowed { get; set; }
        public string lang_used { get; set; }
        public string test_type { get; set; }
    }

    /// <summary>
    /// Repeats the live-related fields of Content_Item under the same names.
    /// </summary>
    public class Live_Video_Data_New
    {
        public string id { get; set; }
        public string title { get; set; }
        public string start_date { get; set; }
        public string live_on { get; set; }
        public string is_live { get; set; }
        public string live_status { get; set; }
        public string video_type { get; set; }
        public string file_url { get; set; }
        public string join_url { get; set; }
        public string chat_node { get; set; }
        public string is_chat_locked { get; set; }
        public string is_drm { get; set; }
        public string vdc_id { get; set; }
        /// <summary>
        /// Pairs course_id with tile_id; null unless assigned.
        /// </summary>
        public Content_Payload payload { get; set; }
    }

    public class Content_Payload
    {
        public string course_id { get; set; }
        public string tile_id { get; set; }
    }

    /// <summary>
    /// The flags are strings, not bools, so callers compare text values.
    /// </summary>
    public class Content_Extra_Params
    {
        public string is_limited { get; set; }
        public string vod_chat { get; set; }
        public string public_chat { get; set; }
    }

    /// <summary>
    /// The three lists start empty, so readers get an empty list instead of null unless null is
    /// assigned.
    /// </summary>
    public class Coupon_List_Data_Responce_Params
    {
        public List<Coupon_Data> available { get; set; } = new List<Coupon_Data>();
        public List<Coupon_Data> redeemed { get; set; } = new List<Coupon_Data>();
        public List<Coupon_Data> expired { get; set; } = new List<Coupon_Data>();
    }

    public class Coupon_Data
    {
        public string id { get; set; }
        public string coupon_code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string discount { get; set; }
        public string expiry_date { get; set; }
        /// <summary>
        /// Has no initializer, unlike the lists above, so it is null until set.
        /// </summary>
        public List<Available_Courses> courses { get; set; }
    }

    public class Available_Courses
    {
        public string id { get; set; }
        public string title { get; set; }
        public string cover_image { get; set; }
        /// <summary>
        /// mrp and course_sp are strings and need parsing before prices can be compared or
        /// subtracted.
        /// </summary>
        public string mrp { get; set; }
        public string course_sp { get; set; }
    }

    public class Course_Master_Data
    {
        /// <summary>
        /// layer is text; list starts empty.
        /// </summary>
        public string layer { get; set; }
        public List<Shop_Course_Content> list { get; set; } = new List<Shop_Course_Content>();
    }

    /// <summary>
    /// The broadest item model here: it carries, under the same names, the fields found on the
    /// live, test and validity models. Every field is a string or a nested object except
    /// with_validity.
    /// </summary>
    public class Content_Item
    {
        public string id { get; set; }
        public string title { get; set; }
        public string file_type { get; set; }
        public string file_url { get; set; }
        public string thumbnail_url { get; set; }
        public string video_type { get; set; }
        public string video_length { get; set; }
        public string video_duration { get; set; }
        public string remaining_time { get; set; }
        public string live_status { get; set; }
        public string is_live { get; set; }
        public string live_on { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string result_date { get; set; }
        public string validity_start_date { get; set; }
        public string validity_end_date { get; set; }
        public string with_validity_message { get; set; }
        public string state { get; set; }
        public string attempt { get; set; }
        public string is_reattempt { get; set; }
        public string question { get; set; }
        public string answers { get; set; }
        public string answers_by_student { get; set; }
        public string upload_allowed { get; set; }
        public string lang_used { get; set; }
        public string test_type { get; set; }
        public string isDayWiseValidate { get; set; }
        public string isValidDateForVideo { get; set; }
        public string is_locked { get; set; }
        public string is_download { get; set; }
        public string chat_node { get; set; }
        public string is_chat_locked { get; set; }
        public string is_drm { get; set; }
        public string vdc_id { get; set; }
        public string join_url { get; set; }
        /// <summary>
        /// The only int field: it defaults to 0 when not set, while the string flags default to
        /// null.
        /// </summary>
        public int with_validity { get; set; }
        public Content_Payload payload { get; set; }
        public Content_Extra_Params extra_params { get; set; }
    }

    /// <summary>
    /// Adds no members, so it has exactly Content_Item's shape and can be passed wherever a
    /// Content_Item is expected.
    /// </summary>
    public class Shop_Course_Content : Content_Item
    {
    }

    public class Course_FAQ_Data
    {
        public string question { get; set; }
        public string description { get; set; }
    }

    public class Course_Overview_Data
    {
        public string description { get; set; }
    }

    public class Folder_data
    {
        /// <summary>
        /// Neither list has an initializer, so both are null until set.
        /// </summary>
        public List<FolderResult> folders { get; set; }
        public List<FileResult> files { get; set; }
    }

    public class NewPdfData
    {
        public string id { get; set; }
        public string title { get; set; }
        public string file_url { get; set; }
        public string thumbnail_url { get; set; }
    }

    /// <summary>
    /// Groups the lists and objects for one video; every member is null until set.
    /// </summary>
    public class Get_Video_Data
    {
        public List<Poll_Data> poll { get; set; }
        public List<Poll_Pdf> pdf { get; set; }
        public List<Poll_Index> index { get; set; }
        public List<Bookmark> bookmark { get; set; }
        public Live_Chat live_chat { get; set; }
        public Poll_Video_Info video { get; set; }
    }

    public class Poll_Video_Info
    {
        public string p_chat_user { get; set; }
        public Content_Extra_Params extra_params { get; set; }
    }

    /// <summary>
    /// option_1 to option_4 pair by number with attempt_1 to attempt_4. valid_till is a string here
    /// but a long? on the socket Message, so moving a value between the two needs a conversion.
    /// </summary>
    public class Poll_Data
    {
        public string id { get; set; }
        public string firebase_key { get; set; }
        public string question { get; set; }
        public string option_1 { get; set; }
        public string option_2 { get; set; }
        public string option_3 { get; set; }
        public string option_4 { get; set; }
        public string answer { get; set; }
        public string attempt_1 { get; set; }
        public string attempt_2 { get; set; }
        public string attempt_3 { get; set; }
        public string attempt_4 { get; set; }
        public string status { get; set; }
        public string valid_till { get; set; }
        public string disable_result { get; set; }
        public string my_answer { get; set; }
        public string video_id { get; set; }
        /// <summary>
        /// The only numeric field on this model; it defaults to 0 when not set.
        /// </summary>
        public long delay { get; set; }
    }

    public class Poll_Pdf
    {
        public string id { get; set; }
        public string pdf_title { get; set; }
        public string pdf_thumbnail { get; set; }
        public string pdf_url { get; set; }
        public string is_downloadable { get; set; }
    }

    public class Poll_Index
    {
        /// <summary>
        /// time is text, so ordering entries by time needs parsing first; comparing "100" and "20"
        /// as text puts "100" first.
        /// </summary>
        public string time { get; set; }
        public string info { get; set; }
    }

    public class Bookmark
    {
        public string id { get; set; }
        public string time { get; set; }
        public string info { get; set; }
    }

    public class Live_Chat
    {
        public string is_firebase { get; set; }
        public string listenUrl { get; set; }
        public string chat_node { get; set; }
        public string setting_node { get; set; }
        public string type { get; set; }
        public string emoji_type { get; set; }
        public string pollSocketUrl { get; set; }
        public string video_status { get; set; }
    }

    public class DrmData
    {
        /// <summary>
        /// The token sits one level down, read as data.token; both levels are null until set.
        /// </summary>
        public Drm_Token_Data data { get; set; }
    }

    public class Drm_Token_Data
    {
        public string token { get; set; }
    }
}

namespace WelneNia.Models.LeaderBoardModals
{
    public class leadData
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string profile_picture { get; set; }
        /// <summary>
        /// rank and points are strings; sorting them as text puts "10" before "9", so they are
        /// parsed before numeric ordering.
        /// </summary>
        public string rank { get; set; }
        public string points { get; set; }
    }
}
