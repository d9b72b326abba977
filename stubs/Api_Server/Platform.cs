// Stand-in for the learning platform's REST API: answers the calls WelneNia's API_Manager makes
// (POST /api/{name}, JSON body, token in header "jwt") from data.json and from the state of this run
// (library, bookmarks, answers, remaining time, sign-out), kept in memory.
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Api_Server
{
    public partial class Platform
    {
        private static readonly Dictionary<string, string> Tile_Files = new Dictionary<string, string>
        {
            ["pdf"] = "1", ["video"] = "3,10", ["test"] = "t", ["subjective"] = "st", ["image"] = "6", ["concept"] = "7", ["link"] = "8,11", ["audio"] = "13"
        };
        private static readonly string[] Internal_Keys = { "questions", "solutions", "marks", "total_marks", "discussion_video", "link", "pdfs", "html", "chat" };

        private readonly JObject Db;
        private readonly int Mqtt_Port;
        private readonly JArray Bookmarks = new JArray();
        private readonly Dictionary<string, JObject> Answers = new Dictionary<string, JObject>();
        private readonly Dictionary<string, string> Remaining_Time = new Dictionary<string, string>();
        private readonly Dictionary<string, string> Drm_Tokens = new Dictionary<string, string>();
        private bool Signed_In = true;
        private long Changed = Now;
        private int Next_Id = 1;

        public Platform(string data_file, int mqtt_port)
        {
            Mqtt_Port = mqtt_port;
            Db = JObject.Parse(File.ReadAllText(data_file));
            foreach (var value in Db.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && Regex.IsMatch((string)v, @"^[+-]\d+$")).ToList())
            {
                value.Value = (Now + long.Parse((string)value)).ToString();
            }
            foreach (var list in new[] { "contents", "live_videos", "live_tests", "subjects", "topics" })
            {
                Fill(Db[list], Db["content_defaults"]);
            }
            Fill(Db["courses"], Db["course_defaults"]);
        }

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private int Page_Size => (int)Db["settings"]["page_size"];

        private JArray Library => (JArray)Db["library"];

        public string Setting(string name) => (string)Db["settings"][name];

        public bool Valid_Token(string token)
        {
            lock (Db)
            {
                return Signed_In && token == (string)Db["user"]["token"];
            }
        }

        public JObject Call(string name, string token, JObject p)
        {
            if (!Valid_Token(token))
            {
                return Reply(false, "You are logged out. Please log in again.");
            }
            lock (Db)
            {
                try
                {
                    return Dispatch(name, p);
                }
                catch (Exception ex)
                {
                    return Reply(false, "Bad request: " + ex.Message);
                }
            }
        }

        private JObject Dispatch(string name, JObject p)
        {
            string Arg(string key) => (string)p[key] ?? "";
            switch (name)
            {
                case "profile":
                    var user = (JObject)Db["user"].DeepClone();
                    user.Remove("token");
                    return Ok(user);
                case "coupon_available":
                    return Ok(new JObject { ["total_assigned_coupon"] = Coupons(0).Count().ToString() });
                case "version":
                    var version = Ok(Db["version"]);
                    version["cd_time"] = Changed.ToString();
                    return version;
                case "web_data":
                    return Ok(new JObject { ["domain"] = "{host}" });
                case "master_hit":
                    return Ok(Db["master_hit"]);
                case "course_filters":
                    var langs = Db["courses"].Where(c => Arg("sub_cat_id") == (string)c["sub_cat_id"]).Select(c => (string)c["lang_id"]).ToList();
                    return Ok(new JObject { ["languages"] = new JArray(Db["languages"].Where(l => langs.Contains((string)l["id"]))) });
                case "courses":
                    return Ok(Page(Shop(p).Where(c => Arg("language_id") == "-1" || Arg("language_id") == (string)c["lang_id"])
                        .Where(c => Arg("payment_type") == "-1" || Is_Free(c) == (Arg("payment_type") == "0")), p), Page_Size);
                case "search":
                    return Ok(Page(Shop(p).Where(c => ((string)c["title"]).Contains(Arg("query"), StringComparison.OrdinalIgnoreCase)), p), Page_Size);
                case "course_details":
                    return Course_Details(Course(Arg("course_id")), Course(Arg("parent_course_id")));
                case "course_master":
                    return Course_Content(p, false);
                case "folder_details":
                    return Course_Content(p, true);
                case "resource_meta":
                    var resource = Find(Arg("resource_id"));
                    if (resource == null)
                    {
                        return Reply(false, "Resource not found.");
                    }
                    var owner = Course((string)resource["course_id"]);
                    if ((string)resource["is_locked"] == "1" && owner != null && !Owned(owner))
                    {
                        return Reply(false, "Please buy this course to open this content.");
                    }
                    return Ok(new JObject { ["link"] = resource["link"] ?? resource["file_url"] });
                case "subjective_submit":
                    if (Find(Arg("test_id")) == null || Arg("file_url") == "")
                    {
                        return Reply(false, "Test not found or no answer sheet given.");
                    }
                    Record_Answers(Arg("test_id"), new JObject { ["file_url"] = Arg("file_url"), ["course_id"] = Arg("course_id") });
                    return Reply(true, "Answer sheet submitted.");
                case "subjective_result":
                    var test = Find(Arg("test_id"));
                    if (test == null || !Answers.ContainsKey(Arg("test_id")))
                    {
                        return Reply(false, "Answer sheet not submitted yet.");
                    }
                    return Ok(new JObject
                    {
                        ["solutions"] = test["solutions"], ["test_series_name"] = test["test_series_name"] ?? test["title"], ["marks"] = test["marks"],
                        ["total_marks"] = test["total_marks"], ["discussion_video"] = test["discussion_video"]
                    });
                case "subjective_video":
                    var video = Find(Arg("test_id"))?["discussion_video"];
                    return video != null && (string)video["id"] == Arg("video_id") ? Ok(new JObject { ["video"] = video["file_url"] }) : Reply(false, "Video not found.");
                case "my_library":
                    return Ok(new JArray(Library.Select(l => Course((string)l["course_id"])).Where(c => c != null).Select(Course_View)));
                case "library_add":
                    return Add_To_Library(Course(Arg("course_id")));
                case "library_remove":
                    var entry = Library.FirstOrDefault(l => (string)l["course_id"] == Arg("course_id") && (string)l["txn_id"] == Arg("txn_id"));
                    if (entry == null)
                    {
                        return Reply(false, "Course is not in your library.");
                    }
                    entry.Remove();
                    Changed = Now;
                    return Reply(true, "Course removed from your library.");
                case "live_tests":
                    return Ok(Page(By_Time("live_tests", (int)p["type"]), p), Page_Size);
                case "live_videos":
                    return Ok(Page(By_Time("live_videos", (int)p["type"]), p), Page_Size);
                case "pdf_list":
                    return Ok(Find(Arg("resource_id"))?["pdfs"] ?? new JArray());
                case "coupons":
                    return Ok(new JObject { ["available"] = new JArray(Coupons(0)), ["redeemed"] = new JArray(Coupons(1)), ["expired"] = new JArray(Coupons(2)) });
                case "purchase_history":
                    return Ok(new JArray(Library.Select(l => new JObject
                    {
                        ["title"] = Course((string)l["course_id"])?["title"], ["amount"] = Course((string)l["course_id"])?["course_sp"], ["txn_id"] = l["txn_id"],
                        ["purchase_date"] = DateTimeOffset.FromUnixTimeSeconds(long.Parse((string)l["purchase_date"])).AddHours(5).AddMinutes(30).ToString("dd MMM yyyy")
                    })));
                case "logout":
                    Signed_In = false;
                    return Reply(true, "Logged out.");
                case "video_data":
                    return Video_Data(Find(Arg("video_id")));
                case "leaderboard":
                    var poll = Poll(Arg("poll_id").Split('_')[0]);
                    return poll != null ? Ok(Leaderboard(poll)) : Reply(false, "Poll not found.");
                case "bookmark_save":
                    var bookmark = new JObject { ["id"] = (Next_Id++).ToString(), ["video_id"] = Arg("video_id"), ["time"] = Arg("time"), ["info"] = Arg("info") };
                    Bookmarks.Add(bookmark);
                    return Reply(true, "Bookmark saved.", bookmark);
                case "bookmark_delete":
                    var saved = Bookmarks.FirstOrDefault(b => (string)b["id"] == Arg("bookmark_id"));
                    saved?.Remove();
                    return saved != null ? Reply(true, "Bookmark deleted.") : Reply(false, "Bookmark not found.");
                case "drm_token":
                    if (Decode(Arg("access_key")) != Setting("drm_access_key") || Decode(Arg("secret_key")) != Setting("drm_secret_key"))
                    {
                        return Reply(false, "Invalid DRM credentials.");
                    }
                    string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(Arg("video_file") + ":" + Now));
                    Drm_Tokens[token] = Arg("video_file");
                    return Ok(new JObject { ["token"] = token });
                case "remaining_time":
                    Remaining_Time[Arg("resource_id")] = Arg("remaining_time");
                    return Reply(true, "Remaining time saved.");
                default:
                    return Reply(false, "Unknown API: " + name);
            }
        }

        private JObject Course_Details(JObject course, JObject parent)
        {
            if (course == null)
            {
                return Reply(false, "Course not found.");
            }
            bool bought = Owned(course) || parent != null && Owned(parent) && parent["content"]["combo"]?.Any(id => (string)id == (string)course["id"]) == true;
            var detail = new JObject { ["is_purchased"] = bought ? "1" : "0", ["content_type"] = course["content"]["content_type"] };
            foreach (var key in new[] { "id", "title", "mrp", "desc_header_image" })
            {
                detail[key] = course[key];
            }
            return Ok(new JObject { ["course_detail"] = detail, ["tiles"] = course["content"]["tiles"] });
        }

        // One tile of a course: overview, FAQ, combo courses, a folder (folders + files), or the
        // subject (layer 1) / topic (layer 2) / content (layer 3) lists, filtered by the ids (0 or -1 = all).
        private JObject Course_Content(JObject p, bool from_folder)
        {
            var course = Course((string)p["course_id"]);
            if (course == null)
            {
                return Reply(false, "Course not found.");
            }
            var content = course["content"];
            string course_id = (string)course["id"];
            string type = ((string)content["tiles"].FirstOrDefault(t => (string)t["id"] == (string)p["tile_id"])?["type"] ?? (string)p["tile_type"] ?? "").ToLower();
            if (type.Contains("overview"))
            {
                return Ok(new JObject { ["description"] = content["overview"] });
            }
            if (type.Contains("faq"))
            {
                return Ok(content["faq"] ?? new JArray());
            }
            if (type.Contains("combo"))
            {
                return Ok(Page(content["combo"].Select(id => Course((string)id)).Where(c => c != null).Select(Course_View), p), Page_Size);
            }
            var items = Db["contents"].Where(i => (string)i["course_id"] == course_id);
            if (from_folder || type.Contains("folder"))
            {
                string folder = (string)p["folder_id"] ?? "0";
                return Ok(new JObject
                {
                    ["folders"] = new JArray(Db["folders"].Where(f => (string)f["course_id"] == course_id && (string)f["parent_id"] == folder)),
                    ["files"] = new JArray(items.Where(i => (string)i["folder_id"] == folder).Select(i => Item_View(i, course)))
                });
            }
            int layer = (int)p["layer"], subject_id = (int)p["subject_id"], topic_id = (int)p["topic_id"];
            var subjects = Db["subjects"].Where(s => (string)s["course_id"] == course_id && (subject_id <= 0 || (int)s["id"] == subject_id)).ToList();
            var topics = Db["topics"].Where(t => subjects.Any(s => (string)s["id"] == (string)t["subject_id"]) && (topic_id <= 0 || (int)t["id"] == topic_id)).ToList();
            Tile_Files.TryGetValue(type, out string file_types);
            IEnumerable<JToken> list = layer == 1 ? subjects : layer == 2 ? topics
                : items.Where(i => topics.Any(t => (string)t["id"] == (string)i["topic_id"]) && (file_types == null || file_types.Split(',').Contains((string)i["file_type"])))
                    .Select(i => Item_View(i, course));
            return Ok(new JObject { ["layer"] = layer.ToString(), ["list"] = Page(list, p) }, Page_Size);
        }

        private JObject Add_To_Library(JObject course)
        {
            if (course == null)
            {
                return Reply(false, "Course not found.");
            }
            if (Owned(course))
            {
                return Reply(false, "Course is already in your library.");
            }
            if (!Is_Free(course))
            {
                return Reply(false, "This is a paid course. Please buy it to add it to your library.");
            }
            Library.Add(new JObject
            {
                ["course_id"] = course["id"], ["txn_id"] = "FREE-" + (Next_Id++), ["purchase_date"] = Now.ToString(),
                ["expiry_date"] = (Now + long.Parse((string)course["validity"]) * 86400).ToString()
            });
            Changed = Now;
            return Reply(true, "Course added to your library.", Course_View(course));
        }

        private JObject Video_Data(JObject video)
        {
            if (video == null)
            {
                return Reply(false, "Video not found.");
            }
            string id = (string)video["id"], chat_node = (string)video["chat_node"];
            JArray For_Video(IEnumerable<JToken> list) => new JArray(list.Where(x => (string)x["video_id"] == id));
            return Ok(new JObject
            {
                ["poll"] = For_Video(Db["polls"].Select(x => Poll_View(x, (string)Db["user"]["id"]))),
                ["pdf"] = For_Video(Db["video_pdfs"]), ["index"] = For_Video(Db["video_index"]), ["bookmark"] = For_Video(Bookmarks),
                ["live_chat"] = new JObject
                {
                    ["is_firebase"] = (string)video["chat"] == "mqtt" ? "0" : "1", ["listenUrl"] = "127.0.0.1:" + Mqtt_Port, ["chat_node"] = chat_node,
                    ["setting_node"] = chat_node + "_setting", ["type"] = "1", ["emoji_type"] = "1", ["pollSocketUrl"] = "{host}/socket",
                    // Recordings (video types 1 and 7) stay open after their class ends; an ended live class ends the session.
                    ["video_status"] = (string)Item_View(video, null)["live_status"] == "2" && (string)video["video_type"] != "1" && (string)video["video_type"] != "7" ? "2" : "1"
                },
                ["video"] = new JObject { ["p_chat_user"] = "", ["extra_params"] = video["extra_params"] }
            });
        }

        // The item whose vdc_id a token of drm_token was issued for; null for a token it did not issue.
        public JObject Drm_Video(string token)
        {
            lock (Db)
            {
                return Drm_Tokens.TryGetValue(token ?? "", out string video_file) ? Db["contents"].Concat(Db["live_videos"]).FirstOrDefault(i => (string)i["vdc_id"] == video_file) as JObject : null;
            }
        }

        public JObject Course(string id) => Db["courses"].FirstOrDefault(c => (string)c["id"] == id) as JObject;

        // A content item, live video or live test by id (the raw record, internal keys included).
        public JObject Find(string id)
        {
            lock (Db)
            {
                return Db["contents"].Concat(Db["live_videos"]).Concat(Db["live_tests"]).FirstOrDefault(i => (string)i["id"] == id) as JObject;
            }
        }

        public List<JObject> Library_Courses()
        {
            lock (Db)
            {
                return ((JArray)Dispatch("my_library", new JObject())["data"]).Cast<JObject>().ToList();
            }
        }

        public JObject Answer(string test_id)
        {
            lock (Db)
            {
                return Answers.GetValueOrDefault(test_id);
            }
        }

        public void Record_Answers(string test_id, JObject answer)
        {
            lock (Db)
            {
                Answers[test_id] = answer;
                Changed = Now;
            }
        }

        private bool Owned(JToken course) => Library.Any(l => (string)l["course_id"] == (string)course["id"]);

        private static bool Is_Free(JToken course) => string.IsNullOrWhiteSpace((string)course["mrp"]) || double.Parse((string)course["mrp"]) <= 0;

        private IEnumerable<JObject> Shop(JObject p) => Db["courses"]
            .Where(c => (string)c["sub_cat_id"] == (string)p["sub_cat_id"] && ((int)p["course_type"] == 0 || (string)c["type_id"] == (string)p["course_type"]))
            .Select(Course_View);

        private JObject Course_View(JToken course)
        {
            var view = (JObject)course.DeepClone();
            view.Remove("content");
            var entry = Library.FirstOrDefault(l => (string)l["course_id"] == (string)course["id"]);
            view["is_purchased"] = entry != null ? "1" : "0";
            foreach (var key in new[] { "purchase_date", "expiry_date", "txn_id" })
            {
                view[key] = entry?[key] ?? (key == "txn_id" ? "" : "0");
            }
            return view;
        }

        // A content record as the client sees it: no internal keys, this user's progress (a submitted answer sheet's url), live state from the clock.
        private JObject Item_View(JToken item, JObject course)
        {
            var view = (JObject)item.DeepClone();
            foreach (var key in Internal_Keys)
            {
                view.Remove(key);
            }
            string id = (string)item["id"];
            if (Remaining_Time.TryGetValue(id, out string remaining))
            {
                view["remaining_time"] = remaining;
            }
            if (Answers.TryGetValue(id, out JObject answer))
            {
                view["state"] = "1";
                view["attempt"] = "1";
                view["answers_by_student"] = answer["file_url"] ?? view["answers_by_student"];
            }
            if (!string.IsNullOrEmpty((string)view["live_status"]))
            {
                int state = Time_State(view);
                view["live_status"] = state == 0 ? "1" : state == 1 ? "0" : "2";
                view["is_live"] = state == 0 ? "1" : "0";
            }
            if (view["payload"] == null && course != null)
            {
                var tile = course["content"]["tiles"].FirstOrDefault(t => Tile_Files.TryGetValue((string)t["type"], out string f) && f.Split(',').Contains((string)item["file_type"]));
                view["payload"] = new JObject { ["course_id"] = course["id"], ["tile_id"] = tile?["id"] ?? "0" };
            }
            return view;
        }

        // 0 = running now, 1 = upcoming, 2 = over.
        private static int Time_State(JToken item) => Now < (long)item["start_date"] ? 1 : Now < (long)item["end_date"] ? 0 : 2;

        private IEnumerable<JObject> By_Time(string list, int state) => Db[list].Where(i => Time_State(i) == state).Select(i => Item_View(i, null));

        // 0 = available, 1 = redeemed, 2 = expired; the course ids become course cards.
        private IEnumerable<JObject> Coupons(int state) => Db["coupons"]
            .Where(c => ((string)c["redeemed"] == "1" ? 1 : Now < (long)c["expiry_date"] ? 0 : 2) == state)
            .Select(c =>
            {
                var view = (JObject)c.DeepClone();
                view["courses"] = new JArray(c["courses"].Select(id => Course((string)id)).Where(x => x != null)
                    .Select(x => new JObject { ["id"] = x["id"], ["title"] = x["title"], ["cover_image"] = x["cover_image"], ["mrp"] = x["mrp"], ["course_sp"] = x["course_sp"] }));
                return view;
            });

        private JArray Page(IEnumerable<JToken> list, JObject p)
        {
            int page = Math.Max(1, (int?)p["page"] ?? 1);
            return new JArray(list.Skip((page - 1) * Page_Size).Take(Page_Size));
        }

        private static void Fill(JToken list, JToken defaults)
        {
            foreach (JObject item in list)
            {
                foreach (var field in (JObject)defaults)
                {
                    item[field.Key] ??= field.Value.DeepClone();
                }
            }
        }

        private static string Decode(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

        private static JObject Ok(JToken data, int limit = 0) => Reply(true, "Success", data, limit);

        public static JObject Reply(bool status, string message, JToken data = null, int limit = 0)
        {
            return new JObject { ["status"] = status, ["message"] = message, ["data"] = data ?? JValue.CreateNull(), ["limit"] = limit };
        }
    }
}
