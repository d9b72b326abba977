/*
 * Drives API_Manager end to end against an in-process API server that Api_Server.Server.Start runs
 * on free loopback ports. Through IClassFixture, xUnit builds one Api_Server_Fixture for the
 * class, and every test's constructor points the process-wide Settings (API_URL, CST_ID) at that
 * server with a valid token. Two tests start a server of their own, point Settings at it and stop
 * it in finally. Data unwraps API_Response, Page opens encrypted web pages and Layer_3 fetches
 * layer-3 course content. Beyond API_Manager, tests also call the server's poll socket, Firebase
 * tree, HLS files, DRM player page, S3 endpoint and CDN port directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Firebase.Database.Query;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using WelneNia.Models;
using WelneNia.Models.LeaderBoardModals;
using Xunit;

namespace WelneNia.Tests
{
    /// <summary>The stand-in platform server, in-process on free 127.0.0.1 ports, shared by the API tests.</summary>
    public class Api_Server_Fixture : IAsyncLifetime
    {
        public WebApplication App;
        public string Url;
        /// <summary>
        /// Port of the https CDN listener; the S3 test reads its upload back from here.
        /// </summary>
        public int Cdn_Port;

        /// <summary>
        /// xUnit calls this once before the first test of the class and DisposeAsync after the
        /// last, so all tests of the class share this one server and its state.
        /// </summary>
        public async Task InitializeAsync()
        {
            (App, Url, Cdn_Port) = await Start();
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
        }

        public static async Task<(WebApplication App, string Url, int Cdn_Port)> Start()
        {
            // Three separate free ports: API, MQTT broker and CDN; the MQTT port is not kept, so
            // these tests never reach the broker directly.
            int port = Free_Port(), cdn_port = Free_Port();
            var app = await Api_Server.Server.Start(new[] { "--port", port.ToString(), "--mqtt-port", Free_Port().ToString(), "--cdn-port", cdn_port.ToString() });
            return (app, "http://127.0.0.1:" + port, cdn_port);
        }

        public static int Free_Port()
        {
            // Binding to port 0 lets the OS pick an unused loopback port, which is read and
            // released at once so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>Each API job through API_Manager against the stand-in server, as the Dashboard and player call it.</summary>
    public class API_Manager_Tests : IClassFixture<Api_Server_Fixture>
    {
        private static readonly HttpClient Web = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
        private readonly Api_Server_Fixture Server;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test begins against the shared
        /// server with "local-token", whatever Use_Server call an earlier test left in place.
        /// </summary>
        public API_Manager_Tests(Api_Server_Fixture server)
        {
            Server = server;
            Use_Server(server.Url, "local-token");
        }

        /// <summary>
        /// Writes process-wide settings, so the change holds for every later call until the next
        /// Use_Server.
        /// </summary>
        private static void Use_Server(string url, string token)
        {
            Properties.Settings.Default.API_URL = url + "/";
            Properties.Settings.Default.CST_ID = token;
        }

        /// <summary>
        /// Fails the test with the server's message when status is false, then fails again unless
        /// data is a T; otherwise returns data cast to T.
        /// </summary>
        private static T Data<T>(API_Response response) where T : class
        {
            Assert.True(response.status, response.message);
            return Assert.IsAssignableFrom<T>(response.data);
        }

        // A web page URL as the Dashboard builds it: BASE_WEB_URL from the server's domain, payload encrypted, not URL-encoded.
        private static string Page(string path, Dictionary<string, string> payload)
        {
            // Recomputed on every call from the current server's web data, so pages go to
            // whichever server Use_Server last chose.
            API_Manager.BASE_WEB_URL = Data<Master_web_data>(API_Manager.Get_web_data_Content()).domain + "/";
            // Adds the current token to the caller's dictionary itself; the encrypted JSON
            // therefore always carries jwt.
            payload["jwt"] = Properties.Settings.Default.CST_ID;
            return Web.GetStringAsync(API_Manager.BASE_WEB_URL + path + "?data=" + Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(payload))).Result;
        }

        private static List<Shop_Course_Content> Layer_3(int course_id, int tile_id, string tile_type, int page = 1)
        {
            // Layer 3 with type "<tile_type>#3": Layer_3(1, 15, "video") asks for course 1, tile
            // 15, "video#3", page 1.
            var res = API_Manager.Get_Cources_Master_Data(course_id, 0, 0, 3, tile_type + "#3", tile_id, tile_type, page);
            // data comes back untyped, so it is serialised and read again as Course_Master_Data to
            // reach list.
            return JsonConvert.DeserializeObject<Course_Master_Data>(JsonConvert.SerializeObject(Data<object>(res))).list;
        }

        [Fact]
        public void Profile_Coupon_Flag_And_Version()
        {
            // The valid token maps to the user "Asha Local"; cd_time must parse as a positive
            // long.
            Assert.Equal("Asha Local", Data<User_Data>(API_Manager.Get_User_Profile()).name);
            Assert.Equal("1", Data<Is_Coupon_Available_Responce_Params>(API_Manager.Is_Coupon_Available()).total_assigned_coupon);
            Assert.True(long.Parse(API_Manager.Get_API_Version().cd_time) > 0);
        }

        [Fact]
        public void Catalogue_Gives_Categories_Course_Types_Menus_And_Web_Domain()
        {
            var catalogue = Data<Master_Hit_Content_Data>(API_Manager.Get_Master_Hit_Content());
            Assert.Contains(catalogue.all_cat, c => c.id == "11" && c.parent_id == "10");
            Assert.Equal("1", catalogue.settings.bottom.live_test);
            Assert.Equal(new[] { "1", "2" }, Data<Course_Filter_Data>(API_Manager.Get_Cources_Filters(11)).languages.Select(l => l.id));
            // The web domain equals the server's own Url, which is what lets Page build working
            // page URLs.
            Assert.Equal(Server.Url, Data<Master_web_data>(API_Manager.Get_web_data_Content()).domain);
        }

        [Fact]
        public void Course_List_Pages_And_Filters()
        {
            List<string> Titles(API_Response r) => Data<List<Course_Data>>(r).Select(c => c.title).ToList();
            var first = API_Manager.Get_Cources(0, 11, Page_Number: 1, Language_ID: -1, Course_Payment_Type: -1);
            // A page limit of 10 with only 5 results means page 2 must be empty.
            Assert.Equal(10, first.limit);
            Assert.Equal(5, Titles(first).Count);
            Assert.Empty(Titles(API_Manager.Get_Cources(0, 11, Page_Number: 2, Language_ID: -1, Course_Payment_Type: -1)));
            // Language 2 leaves one course and payment type 0 leaves two, in the order the server
            // lists them.
            Assert.Equal(new[] { "Reasoning Pro" }, Titles(API_Manager.Get_Cources(1, 11, Page_Number: 1, Language_ID: 2, Course_Payment_Type: -1)));
            Assert.Equal(new[] { "Quant Basics", "English Grammar" }, Titles(API_Manager.Get_Cources(1, 11, Page_Number: 1, Language_ID: -1, Course_Payment_Type: 0)));
            Assert.Equal(new[] { "Banking Combo" }, Titles(API_Manager.Search_Shop_Cources(0, "combo", 11, 1)));
        }

        [Fact]
        public void Course_Details_Lead_Through_Subjects_Topics_And_Contents()
        {
            var details = Data<Course_Details_Data>(API_Manager.Get_Cources_Details(1, 0));
            Assert.Equal("0", details.course_detail.is_purchased);
            // Layer 1 with "content#0" on tile 11 lists the course's subjects.
            var subjects = JsonConvert.DeserializeObject<Course_Master_Data>(JsonConvert.SerializeObject(API_Manager.Get_Cources_Master_Data(1, -1, -1, 1, "content#0", 11, "content", 1).data));
            Assert.Equal(new[] { "Arithmetic", "Algebra" }, subjects.list.Select(s => s.title));
            // Pages 1 and 2 of tile 11 are joined; Distinct keeps the order of first appearance,
            // so the expected array also checks that order.
            var all = Enumerable.Range(1, 2).SelectMany(page => Layer_3(1, 11, "content", page)).ToList();
            Assert.Equal(new[] { "1", "3", "10", "6", "7", "8", "11", "13", "t", "st" }, all.Select(c => c.file_type).Distinct());
            Assert.All(Layer_3(1, 15, "video"), v => Assert.Equal("15", v.payload.tile_id));
            // Unlike Data, folder data arrives as JSON text and is read from data.ToString().
            var folder = JsonConvert.DeserializeObject<Folder_data>(API_Manager.Get_Folder_Details(4, 51, "folder#0", 402, 1, 0).data.ToString());
            Assert.Equal(new[] { "Day 1 class", "Day 1 quiz" }, folder.files.Select(f => f.title));
            Assert.Equal("Yes, add it to your library.", JsonConvert.DeserializeObject<List<Course_FAQ_Data>>(API_Manager.Get_Cources_Master_Data(1, 0, 0, 3, "faq#3", 13, "faq", 1).data.ToString())[0].description);
        }

        [Fact]
        public void Free_Course_Is_Added_To_And_Removed_From_Library()
        {
            // Course "5" gives no data, while course "1" gives some and becomes purchased in the
            // library.
            Assert.Null(API_Manager.Add_To_Library("5").data);
            Assert.NotNull(API_Manager.Add_To_Library("1").data);
            var added = Data<List<Course_Data>>(API_Manager.Get_My_Library()).Single(c => c.id == "1");
            Assert.Equal("1", added.is_purchased);
            // A second add of the same course is refused.
            Assert.False(API_Manager.Add_To_Library("1").status);
            // Removal needs the txn_id from the library entry; afterwards course 1 is gone again,
            // the state Course_Details expects when it asserts is_purchased "0".
            Assert.True(API_Manager.Remove_From_Library("1", added.txn_id).status);
            Assert.DoesNotContain(Data<List<Course_Data>>(API_Manager.Get_My_Library()), c => c.id == "1");
        }

        [Fact]
        public void Bookmarks_Are_Saved_Listed_And_Deleted()
        {
            var saved = Data<Bookmark>(API_Manager.Save_Bookmark_To_Server("5006", "0:01:02", "worked example"));
            // Saved bookmarks are read back through the video's poll panel, Get_Poll(5006), not
            // through a bookmark call.
            Assert.Contains(Data<Get_Video_Data>(API_Manager.Get_Poll(5006)).bookmark, b => b.id == saved.id && b.info == "worked example");
            Assert.True(API_Manager.Delete_Bookmark_From_Server(saved.id).status);
            Assert.DoesNotContain(Data<Get_Video_Data>(API_Manager.Get_Poll(5006)).bookmark, b => b.id == saved.id);
            // Deleting an id that is already gone gives status false.
            Assert.False(API_Manager.Delete_Bookmark_From_Server(saved.id).status);
        }

        [Fact]
        public void Player_Panel_Gets_Polls_Chat_Setting_And_Leaderboard()
        {
            var panel = Data<Get_Video_Data>(API_Manager.Get_Poll(7001));
            Assert.Equal("701", panel.poll.Single().id);
            Assert.Equal("0", panel.live_chat.is_firebase);
            // The leaderboard key is poll id, "_", video id: poll 701 on video 7001 gives
            // "701_7001".
            Assert.Equal(4, JsonConvert.DeserializeObject<List<leadData>>(API_Manager.GetLeaderboard("701_7001").data.ToString()).Count);
        }

        [Fact]
        public async Task Poll_Answer_Ranks_On_Leaderboard_And_Doubt_Upvotes_Toggle()
        {
            // Answers posted here change the leaderboard, and this run does so on a server of its
            // own, which finally stops.
            var own = await Api_Server_Fixture.Start();
            try
            {
                Use_Server(own.Url, "local-token");
                string socket = Data<Get_Video_Data>(API_Manager.Get_Poll(7001)).live_chat.pollSocketUrl;
                // Posts body as JSON to the poll socket URL plus call and reads the reply as T.
                async Task<T> Post<T>(string call, object body)
                {
                    var reply = await Web.PostAsync(socket + call, new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json"));
                    return JsonConvert.DeserializeObject<T>(await reply.Content.ReadAsStringAsync());
                }
                // One body for every poll call; only type changes, and the property takes its name
                // from the parameter.
                object Poll(string type) => new { type, poll_id = "701", video_id = "7001", user_id = "101", name = "Asha Local", attempted = "2", timeleft = "45" };
                await Post<object>("/managePoll", Poll("UPDATE_POLL"));
                var board = await Post<Models.websocket_Poll_Model.websocket_Poll_Data_Leader>("/managePoll", Poll("GET_LEADERBOARD"));
                // After UPDATE_POLL, user 101 ranks second, between 201 and 202.
                Assert.Equal(new[] { "201", "101", "202", "204", "203" }, board.data.Select(l => l.user_id));
                Assert.Equal("2", (await Post<Models.websocket_Poll_Model.websocket_Poll_Data>("/managePoll", Poll("GET_POLL"))).data.message.my_answer);
                await Post<UpvotesPositiveResponseFromServer>("/manageDoubt/upVotes", new { user_id = "101", video_id = "7001", upvoted_key = "d1,d3" });
                // The second call sends d3 alone after d1 and d3 were sent, and must still give a
                // message.
                Assert.NotNull((await Post<UpvotesPositiveResponseFromServer>("/manageDoubt/upVotes", new { user_id = "101", video_id = "7001", upvoted_key = "d3" })).message);
                var doubts = await Post<websocket_Qns_Upvotes_Data>("/manageDoubt/getDoubts", new { user_id = "101", video_id = "7001" });
                // Each doubt reads as upvotes:is_upVoted, in server order, after both upvote
                // calls.
                Assert.Equal(new[] { "2:0", "1:0", "1:1" }, doubts.data.Select(d => d.upvotes + ":" + d.is_upVoted));
            }
            finally
            {
                await own.App.StopAsync();
            }
        }

        [Fact]
        public async Task Firebase_Poll_Is_In_The_Chat_Tree_And_Its_Answer_Ranks()
        {
            var poll = Data<Get_Video_Data>(API_Manager.Get_Poll(5009)).poll.Single();
            // The poll lives under 38/chat_master/live_5009/Poll/<firebase_key> on the shared
            // fixture server, not a server of its own.
            var polls = new Firebase.Database.FirebaseClient(Server.Url + "/firebase/").Child("38/chat_master").Child("live_5009").Child("Poll");
            var node = polls.Child(poll.firebase_key);
            Assert.Equal("2", (await node.OnceSingleAsync<Poll_Data>()).attempt_2);
            // Writes user 101's answer under the poll's users node, then sets attempt_2 to "3".
            await node.Child("users").Child("101").PutAsync(new Controls.Poll_SubmitData1 { id = "101", name = "Asha Local", answer = "2", timeleft = "59" });
            await node.Child("attempt_2").PutAsync("3");

            Assert.Equal("3", (await polls.OnceAsync<Poll_Data>()).Single(p => p.Object.id == poll.id).Object.attempt_2);
            // Its leaderboard key is firebase_key plus "_5009", and 101 now ranks first.
            Assert.Equal(new[] { "101", "201", "203", "204", "202" }, JsonConvert.DeserializeObject<List<leadData>>(API_Manager.GetLeaderboard(poll.firebase_key + "_5009").data.ToString()).Select(l => l.user_id));
        }

        [Fact]
        public async Task Video_Link_Drm_Token_Page_And_Remaining_Time()
        {
            string master = Data<Resource_Meta_Info>(API_Manager.Get_Resource_Meta_Info("5002", "1", "15", "video")).link;
            // The master playlist lists two variants, 360 and 720 high, in that order.
            var streams = M3USharp.M3UReader.Parse(await Web.GetStringAsync(master)).Streams;
            Assert.Equal(new int?[] { 360, 720 }, streams.Select(s => s.ResolutionHeight));
            // Path is relative, so the variant URL swaps master.m3u8 for streams[1].Path, the 720
            // variant.
            string variant = master.Replace("master.m3u8", streams[1].Path);
            Assert.Contains("0.ts", await Web.GetStringAsync(variant));
            // The first segment 0.ts sits beside index.m3u8 and must not be empty.
            Assert.NotEmpty(await Web.GetByteArrayAsync(variant.Replace("index.m3u8", "0.ts")));
            string B64(string text) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
            // Both keys go Base64-encoded; the token they give opens the window_player page.
            string token = (await API_Manager.GetDrmURLVideo("vdc-5005", B64("local-access-key"), B64("local-secret-key"))).data.token;
            Assert.Contains("my_video_1_shaka_api", await Web.GetStringAsync(Server.Url + "/window_player/?token=" + token));
            // A hand-made Base64 token is refused with 401, and wrong keys give an empty token.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Web.GetAsync(Server.Url + "/window_player/?token=" + B64("vdc-5005:0"))).StatusCode);
            Assert.Empty((await API_Manager.GetDrmURLVideo("vdc-5005", B64("x"), B64("y"))).data.token);
            // Remaining time 120 is stored for video 5006 and shows up in layer 3 of tile 15.
            API_Manager.Update_remainingtime("1", "0", "120", "0", "15", "300", "7", "101", "5006", "180");
            Assert.Equal("120", Layer_3(1, 15, "video").Single(v => v.id == "5006").remaining_time);
        }

        [Fact]
        public void Ended_Live_Class_Ends_The_Session_But_An_Ended_Recording_Plays()
        {
            // Video 7006 gives video_status "1" and 7007 gives "2".
            Assert.Equal("1", Data<Get_Video_Data>(API_Manager.Get_Poll(7006)).live_chat.video_status);
            Assert.Equal("2", Data<Get_Video_Data>(API_Manager.Get_Poll(7007)).live_chat.video_status);
        }

        [Fact]
        public void Live_Classes_Tests_And_Coupons_Are_Split_By_Date()
        {
            // The second argument 0 gives only videos with live_status "1", and 1 gives only "0".
            Assert.All(Data<List<Live_Video_Data_New>>(API_Manager.Get_Live_Videos(1, 0)), v => Assert.Equal("1", v.live_status));
            Assert.All(Data<List<Live_Video_Data_New>>(API_Manager.Get_Live_Videos(1, 1)), v => Assert.Equal("0", v.live_status));
            Assert.Equal(new[] { "8003" }, Data<List<Test_Series_Data>>(API_Manager.Get_Live_Test(1, 2)).Select(t => t.id));
            var coupons = Data<Coupon_List_Data_Responce_Params>(API_Manager.Get_Coupon_List());
            // Each coupon bucket holds exactly one coupon: available, redeemed and expired.
            Assert.Equal(new[] { "WELCOME50", "FESTIVE20", "OLD10" }, new[] { coupons.available, coupons.redeemed, coupons.expired }.Select(c => c.Single().coupon_code));
            Assert.Equal("Reasoning Pro", coupons.available[0].courses[0].title);
            Assert.Equal("9001", JsonConvert.DeserializeObject<List<NewPdfData>>(API_Manager.Get_PDf_List_Api("5002").data.ToString()).Single().id);
        }

        [Fact]
        public void Subjective_Answer_Sheet_Gives_Result_And_Discussion_Video()
        {
            // Before an answer sheet is submitted, the result call gives status false.
            Assert.False(API_Manager.Subjective_Result_api("8004", "101").status);
            Assert.True(API_Manager.Subjective_test_api("2", "https://127.0.0.1/answer.pdf", "8004", "101").status);
            // The submitted sheet URL comes back as answers_by_student on test 8004.
            Assert.Equal("https://127.0.0.1/answer.pdf", Data<List<Test_Series_Data>>(API_Manager.Get_Live_Test(1, 0)).Single(t => t.id == "8004").answers_by_student);
            var result = Data<Subjective_test_Model>(API_Manager.Subjective_Result_api("8004", "101"));
            Assert.Equal("12", result.marks);
            // The discussion video is fetched by the id the result names.
            Assert.Equal("local-discussion-8004", Data<subjective_video_data>(API_Manager.Subjective_Video_api("8004", "101", result.discussion_video.id)).video);
        }

        [Fact]
        public async Task Wrong_Or_Logged_Out_Token_Is_Refused_With_Logged()
        {
            // The wrong token's refusal message must contain "logged" in any case.
            Use_Server(Server.Url, "wrong-token");
            Assert.Contains("logged", API_Manager.Get_User_Profile().message.ToLower());
            var own = await Api_Server_Fixture.Start();
            try
            {
                // Logout on its own server, so the shared server's token still works for the other
                // tests.
                Use_Server(own.Url, "local-token");
                Assert.True(API_Manager.Get_User_Profile().status);
                API_Manager.Logout_Api();
                // After Logout_Api the same token is refused with status false, a "logged" message
                // and no data.
                var refused = API_Manager.Get_Cources(0, 11, Page_Number: 1, Language_ID: -1, Course_Payment_Type: -1);
                Assert.False(refused.status);
                Assert.Contains("logged", refused.message.ToLower());
                Assert.Null(refused.data);
            }
            finally
            {
                await own.App.StopAsync();
            }
        }

        [Fact]
        public void No_Server_Gives_Status_False_With_Message()
        {
            // A port just released has no listener; API_Manager still returns status false, a
            // message and an empty List<Course_Data> as data.
            Use_Server("http://127.0.0.1:" + Api_Server_Fixture.Free_Port(), "local-token");
            var res = API_Manager.Get_My_Library();
            Assert.False(res.status);
            Assert.False(string.IsNullOrWhiteSpace(res.message));
            Assert.Empty(Assert.IsType<List<Course_Data>>(res.data));
        }

        [Fact]
        public void Web_Page_Decrypts_Payload_Even_With_Plus_Sent_Unencoded()
        {
            // Tries title_id 0 to 199 until the encrypted payload contains '+'; First throws,
            // failing the test, if none does.
            var payload = Enumerable.Range(0, 200).Select(i => new Dictionary<string, string> { ["user_id"] = "101", ["course_id"] = "1", ["name"] = "5011_0_0", ["title_id"] = i.ToString(), ["type"] = "concept" })
                .First(p => Crypto.AES_ENCRYPT_FOR_PAYMENT(JsonConvert.SerializeObject(p)).Contains('+'));
            // Page sends that '+' unencoded, and the concept text appears only if the server still
            // decrypts it.
            string page = Page("web/Course/get_html_content", payload);
            Assert.Contains("A ratio a:b compares", page);
        }

        [Fact]
        public void Payment_Page_Stays_Unpaid_And_Buys_Nothing()
        {
            // The payment window for course 5 shows the course title and "unpaid".
            string page = Page("web/Payment/paymentwindow", new Dictionary<string, string> { ["user_id"] = "101", ["course_id"] = "5", ["name"] = "Asha", ["email"] = "a@b", ["mobile"] = "1", ["version"] = "1" });
            Assert.Contains("SBI PO Mock Tests", page);
            Assert.Contains("unpaid", page);
            // Opening the payment page leaves course 5 unpurchased.
            Assert.Equal("0", Data<Course_Details_Data>(API_Manager.Get_Cources_Details(5, 0)).course_detail.is_purchased);
        }

        [Fact]
        public async Task Test_Attempt_Is_Recorded_And_Scored()
        {
            var test = new Dictionary<string, string> { ["user_id"] = "101", ["course_id"] = "2", ["test_id"] = "8001", ["lang"] = "1", ["state"] = "0", ["test_type"] = "0", ["first_attempt"] = "1" };
            // Before an attempt the result window says the test was not attempted.
            Assert.Contains("You have not attempted", Page("web/LiveTest/result_window", test));
            string attempt = Page("web/LiveTest/attempt_now_window", test);
            // The attempt page's form carries the cipher in a hidden "data" input; it is cut out
            // by splitting on that attribute text and HTML-decoded.
            string cipher = WebUtility.HtmlDecode(attempt.Split("name=\"data\" value=\"")[1].Split('"')[0]);
            // Posted as a form with the cipher and answer "1" for q0.
            var submitted = await Web.PostAsync(Server.Url + "/web/LiveTest/submit", new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = cipher, ["q0"] = "1" }));
            Assert.Contains("test_submitted", await submitted.Content.ReadAsStringAsync());
            Assert.Contains("Score: 1 / 1", Page("web/LiveTest/learn_result_window", test));
            // After submission test 8001 has state "1" on the shared server.
            Assert.Equal("1", Data<List<Test_Series_Data>>(API_Manager.Get_Live_Test(1, 0)).Single(t => t.id == "8001").state);
        }

        [Fact]
        public async Task S3_Upload_Is_Served_Back_At_The_CloudFront_Url()
        {
            // Process-wide variable; the AWS SDK sends S3 requests to the server's /s3 path
            // instead of AWS.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", Server.Url + "/s3");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "%PDF-1.4 answer sheet");
            string key = "38/subjective_test_doc_user/101/8004/101_1_pdf.pdf";
            using (var s3 = new AmazonS3Client(new BasicAWSCredentials("local", "local"), RegionEndpoint.APSouth1))
            {
                var put = await s3.PutObjectAsync(new PutObjectRequest { BucketName = "welnenia-local", Key = key, FilePath = file, ContentType = "application/pdf" });
                Assert.Equal(HttpStatusCode.OK, put.HttpStatusCode);
            }
            // The same key, used as the path on the CDN port over https, gives back the uploaded
            // text.
            Assert.Equal("%PDF-1.4 answer sheet", await Web.GetStringAsync("https://127.0.0.1:" + Server.Cdn_Port + "/" + key));
            File.Delete(file);
        }
    }
}
