using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelneNia.Models;

namespace WelneNia
{
    /// <summary>
    /// The platform server's calls. Each posts its parameters as JSON to {API_URL}api/{name} with the session
    /// token in the "jwt" header; the reply {status, message, data, limit, cd_time} becomes an API_Response whose
    /// data is the model the callers cast it to (a JToken where they convert it themselves). Never throws: a
    /// refused token or a failed connection comes back as status false with a message.
    /// </summary>
    public static class API_Manager
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Root of the platform's web pages, set by the callers from Get_web_data_Content's domain.</summary>
        public static string BASE_WEB_URL { get; set; }

        public static API_Response Get_User_Profile() => Call<User_Data>("profile");

        public static API_Response Is_Coupon_Available() => Call<Is_Coupon_Available_Responce_Params>("coupon_available");

        public static API_Response Get_API_Version() => Call<API_Version_Data>("version");

        /// <summary>data is never null (callers read domain without a status check).</summary>
        public static API_Response Get_web_data_Content() => Call("web_data", null, new Master_web_data());

        public static API_Response Get_Master_Hit_Content() => Call<Master_Hit_Content_Data>("master_hit");

        public static API_Response Get_Cources_Filters(int sub_cat_id) => Call<Course_Filter_Data>("course_filters", new { sub_cat_id });

        /// <summary>Language_ID / Course_Payment_Type -1 = any; payment type 0 = free, other = paid. data is null when refused.</summary>
        public static API_Response Get_Cources(int course_type, int sub_cat_id, int Page_Number, int Language_ID, int Course_Payment_Type) =>
            Call<List<Course_Data>>("courses", new { course_type, sub_cat_id, page = Page_Number, language_id = Language_ID, payment_type = Course_Payment_Type });

        public static API_Response Get_Cources_Details(int course_id, int parent_course_id) => Call<Course_Details_Data>("course_details", new { course_id, parent_course_id });

        public static API_Response Get_Cources_Master_Data(int course_id, int subject_id, int topic_id, int layer, string revert_api, int tile_id, string tile_type, int page) =>
            Call<JToken>("course_master", new { course_id, subject_id, topic_id, layer, revert_api, tile_id, tile_type, page });

        public static API_Response Get_Folder_Details(int course_id, int tile_id, string revert_api, int folder_id, int page, int unknown) =>
            Call<JToken>("folder_details", new { course_id, tile_id, revert_api, folder_id, page, unknown });

        public static API_Response Get_Resource_Meta_Info(string resource_id, string course_id, string tile_id, string type) =>
            Call<Resource_Meta_Info>("resource_meta", new { resource_id, course_id, tile_id, type });

        public static API_Response Subjective_test_api(string course_id, string file_url, string test_id, string user_id) =>
            Call<JToken>("subjective_submit", new { course_id, file_url, test_id, user_id });

        public static API_Response Subjective_Result_api(string test_id, string user_id) => Call<Subjective_test_Model>("subjective_result", new { test_id, user_id });

        public static API_Response Subjective_Video_api(string test_id, string user_id, string video_id) =>
            Call<subjective_video_data>("subjective_video", new { test_id, user_id, video_id });

        /// <summary>data is an empty list when the call fails.</summary>
        public static API_Response Get_My_Library() => Call("my_library", null, new List<Course_Data>());

        /// <summary>data is the library entry on success, null otherwise.</summary>
        public static API_Response Add_To_Library(string course_id) => Call<JToken>("library_add", new { course_id });

        public static API_Response Remove_From_Library(string course_id, string txn_id) => Call<JToken>("library_remove", new { course_id, txn_id });

        /// <summary>type 0 live, 1 upcoming, 2 completed.</summary>
        public static API_Response Get_Live_Test(int page, int type) => Call<List<Test_Series_Data>>("live_tests", new { page, type });

        /// <summary>type 0 live, 1 upcoming, 2 completed.</summary>
        public static API_Response Get_Live_Videos(int page, int type) => Call<List<Live_Video_Data_New>>("live_videos", new { page, type });

        public static API_Response Get_PDf_List_Api(string resource_id) => Call<JToken>("pdf_list", new { resource_id });

        public static API_Response Get_Coupon_List() => Call<Coupon_List_Data_Responce_Params>("coupons");

        public static API_Response Logout_Api() => Call<JToken>("logout");

        /// <summary>One row per purchase (purchase_date as display text); data is an empty list when the call fails.</summary>
        public static API_Response Get_Purchase_History() => Call("purchase_history", null, new List<Purchase_History_Data>());

        /// <summary>data is an empty list when the call fails.</summary>
        public static API_Response Search_Shop_Cources(int course_type, string query, int sub_cat_id, int page) =>
            Call("search", new { course_type, query, sub_cat_id, page }, new List<Course_Data>());

        public static API_Response Get_Poll(int video_id) => Call<Get_Video_Data>("video_data", new { video_id });

        public static API_Response GetLeaderboard(string poll_id) => Call<JToken>("leaderboard", new { poll_id });

        /// <summary>time is "H:mm:ss".</summary>
        public static API_Response Save_Bookmark_To_Server(string video_id, string time, string info) => Call<Bookmark>("bookmark_save", new { video_id, time, info });

        public static API_Response Delete_Bookmark_From_Server(string bookmark_id) => Call<JToken>("bookmark_delete", new { bookmark_id });

        /// <summary>The keys are Base64 text. Never throws: on failure the token is empty.</summary>
        public static Task<DrmData> GetDrmURLVideo(string video_file, string access_key_b64, string secret_key_b64) => Task.Run(() => new DrmData
        {
            data = (Drm_Token_Data)Call("drm_token", new { video_file, access_key = access_key_b64, secret_key = secret_key_b64 }, new Drm_Token_Data { token = "" }).data
        });

        public static API_Response Update_remainingtime(string course_id, string end_time_ms, string remaining_time, string start_time_ms, string tile_id, string total_time, string type, string user_id, string resource_id, string played_seconds) =>
            Call<JToken>("remaining_time", new { course_id, end_time_ms, remaining_time, start_time_ms, tile_id, total_time, type, user_id, resource_id, played_seconds });

        /// <summary>Posts the call and converts data to T; on any failure data is empty_data.</summary>
        private static API_Response Call<T>(string name, object parameters = null, T empty_data = default)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, Properties.Settings.Default.API_URL + "api/" + name)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(parameters ?? new { }), Encoding.UTF8, "application/json")
                };
                request.Headers.Add("jwt", Properties.Settings.Default.CST_ID ?? "");
                using (var response = Client.Send(request))
                using (var reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    var reply = JObject.Parse(reader.ReadToEnd());
                    var data = reply["data"];
                    bool has_data = data != null && data.Type != JTokenType.Null;
                    return new API_Response
                    {
                        status = (bool?)reply["status"] ?? false,
                        message = (string)reply["message"] ?? "",
                        limit = (int?)reply["limit"] ?? 0,
                        cd_time = (string)reply["cd_time"],
                        data = !has_data ? empty_data : data is T token ? token : data.ToObject<T>()
                    };
                }
            }
            catch (Exception ex)
            {
                return new API_Response { status = false, message = "The server could not be reached: " + ex.Message, data = empty_data };
            }
        }
    }
}
