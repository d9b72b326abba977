// Stand-in for the platform's web pages that WelneNia opens with an encrypted ?data= payload: HTML notes,
// test attempt / result / learn-result, payment / buy now / extend validity, create test, course transfer.
// The payload is Base64 of AES-256-CBC (PKCS7) with key and IV from data.json's settings, as the client's
// Crypto makes it; '+' arriving as ' ' (the client does not URL-encode) is put back. Plain HTML pages.
// The payment pages are a billing stand-in: they always show "unpaid" and sell nothing.
// Signal to the client's test window: a submitted attempt lands on /web/LiveTest/submit, whose page posts
// the web message "test_submitted" (window.chrome.webview.postMessage).
// The DRM player page (/window_player/?token=, client_details.json's drmplayerurl) plays the video of a token
// from drm_token (its Base64 '+' arriving as ' ' is put back), with the element ids, classes and script names that
// Video_Player's ExecuteScriptAsync calls use.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Api_Server
{
    public static class Web_Pages
    {
        private delegate (string Title, string Body) Page_Builder(JObject data, string cipher);

        public static void Map_Web_Pages(this WebApplication app, Platform platform)
        {
            var pages = new Dictionary<string, Page_Builder>
            {
                ["web/Course/get_html_content"] = (d, _) => Html_Content(platform, d),
                ["web/LiveTest/attempt_now_window"] = (d, cipher) => Attempt(platform, d, cipher),
                ["web/LiveTest/result_window"] = (d, _) => Result(platform, d, false),
                ["web/LiveTest/learn_result_window"] = (d, _) => Result(platform, d, true),
                ["web/Payment/paymentwindow"] = (d, _) => Payment(platform, d, "Buy course"),
                ["web/Payment/extend_payment_window"] = (d, _) => Payment(platform, d, "Extend validity"),
                ["website/buy_now/window_buy_course/{course_id}"] = (d, _) => Payment(platform, d, "Buy now"),
                ["web/Test/create_test_window"] = (d, _) => ("Create test", $"<p>Hello {E(d["name"])}. Making your own test is not offered by this stand-in.</p>"),
                ["web/Course/course_transfer_windows"] = (d, _) => ("Course transfer", "<p>Your courses:</p><ul>"
                    + string.Concat(platform.Library_Courses().Select(c => $"<li>{E(c["title"])}</li>")) + "</ul><p>Transfers are not carried out by this stand-in.</p>")
            };
            foreach (var page in pages)
            {
                app.MapGet("/" + page.Key, (HttpContext http) => Serve(http, platform, http.Request.Query["data"], page.Value));
            }
            app.MapGet("/window_player/", (HttpContext http) => Drm_Player(http, platform.Drm_Video(((string)http.Request.Query["token"])?.Replace(' ', '+'))));
            app.MapPost("/web/LiveTest/submit", async (HttpContext http) =>
            {
                var form = await http.Request.ReadFormAsync();
                return Serve(http, platform, form["data"], (d, _) => Submit(platform, d, form));
            });
        }

        public static JObject Decrypt(string cipher, string key, string iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                byte[] bytes = Convert.FromBase64String(cipher);
                return JObject.Parse(Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length)));
            }
        }

        private static IResult Serve(HttpContext http, Platform platform, string cipher, Page_Builder build)
        {
            JObject data;
            try
            {
                cipher = cipher.Replace(' ', '+');
                data = Decrypt(cipher, platform.Setting("payment_key"), platform.Setting("payment_iv"));
            }
            catch (Exception)
            {
                return Html("Invalid link", "<p>The page data could not be read.</p>", 400);
            }
            if (!platform.Valid_Token((string)data["jwt"]))
            {
                return Html("Logged out", "<p>You are logged out. Please log in again.</p>", 401);
            }
            if (http.Request.RouteValues["course_id"] is string course_id)
            {
                data["course_id"] = course_id;
            }
            var page = build(data, cipher);
            string rows = string.Concat(data.Properties().Where(p => p.Name != "jwt").Select(p => $"<tr><td>{E(p.Name)}</td><td>{E(p.Value)}</td></tr>"));
            return Html(page.Title, Server.With_Host(http, page.Body) + $"<h3>Request</h3><table border=\"1\">{rows}</table>");
        }

        private static (string, string) Html_Content(Platform platform, JObject d)
        {
            var item = platform.Find(((string)d["name"] ?? "").Split('_')[0]);
            return ((string)item?["title"] ?? "Notes", (string)item?["html"] ?? "<p>No content found.</p>");
        }

        private static (string, string) Attempt(Platform platform, JObject d, string cipher)
        {
            var test = platform.Find((string)d["test_id"]);
            if (test?["questions"] is not JArray questions)
            {
                return ("Test", "<p>Test not found.</p>");
            }
            var form = new StringBuilder($"<form method=\"post\" action=\"/web/LiveTest/submit\"><input type=\"hidden\" name=\"data\" value=\"{E(cipher)}\">");
            for (int i = 0; i < questions.Count; i++)
            {
                form.Append($"<p>{i + 1}. {E(questions[i]["q"])}</p>");
                form.Append(string.Concat(questions[i]["options"].Select((o, n) => $"<label><input type=\"radio\" name=\"q{i}\" value=\"{n + 1}\"> {E(o)}</label><br>")));
            }
            return ((string)test["title"], form + "<p><button type=\"submit\">Submit</button></p></form>");
        }

        private static (string, string) Submit(Platform platform, JObject d, IFormCollection form)
        {
            var test = platform.Find((string)d["test_id"]);
            if (test?["questions"] is not JArray questions)
            {
                return ("Test", "<p>Test not found.</p>");
            }
            var answers = new JArray(questions.Select((q, i) => int.TryParse(form["q" + i], out int a) ? a : 0));
            platform.Record_Answers((string)test["id"], new JObject { ["answers"] = answers });
            return ("Test submitted", "<p>Your answers were submitted.</p><script>window.chrome && window.chrome.webview && window.chrome.webview.postMessage('test_submitted');</script>");
        }

        private static (string, string) Result(Platform platform, JObject d, bool learn)
        {
            var test = platform.Find((string)d["test_id"]);
            var answer = platform.Answer((string)d["test_id"]);
            if (test == null)
            {
                return ("Result", "<p>Test not found.</p>");
            }
            if (test["questions"] is not JArray questions)
            {
                return ((string)test["title"], answer == null ? "<p>No answer sheet submitted yet.</p>"
                    : $"<p>Answer sheet received. Marks: {E(test["marks"])} / {E(test["total_marks"])}</p>");
            }
            if (answer?["answers"] is not JArray chosen)
            {
                return ((string)test["title"], "<p>You have not attempted this test yet.</p>");
            }
            int score = questions.Select((q, i) => (int)q["answer"] == (int)chosen[i] ? 1 : 0).Sum();
            string body = $"<p>Score: {score} / {questions.Count}</p>";
            if (learn)
            {
                string Option(JToken q, int n) => n > 0 ? (string)q["options"][n - 1] : "not answered";
                body += "<ol>" + string.Concat(questions.Select((q, i) => $"<li>{E(q["q"])}<br>Your answer: {E(Option(q, (int)chosen[i]))}<br>Correct answer: {E(Option(q, (int)q["answer"]))}</li>")) + "</ol>";
            }
            return ((string)test["title"], body);
        }

        private static (string, string) Payment(Platform platform, JObject d, string title)
        {
            var course = platform.Course((string)d["course_id"]);
            if (course == null)
            {
                return (title, "<p>Course not found.</p>");
            }
            return (title, $"<p>{E(course["title"])}: price {E(course["course_sp"])} (MRP {E(course["mrp"])}).</p><p>Buyer: {E(d["name"])}, {E(d["email"])}, {E(d["mobile"])}</p>"
                + "<p><b>Payment status: unpaid.</b> This is a billing stand-in: no payment is taken and nothing is purchased.</p>"
                + "<p><button onclick=\"window.chrome.webview.postMessage('close')\">Close</button></p>");
        }

        // A plain <video> with the page's own quality menu (one source, "Auto"), skip-back button and a minimal $ (selector
        // with :eq(n), append, click). The player reaches the video as my_video_1_shaka_api.
        private static IResult Drm_Player(HttpContext http, JObject video)
        {
            if (video == null)
            {
                return Html("Player", "<p>This token was not issued by the server.</p>", 401);
            }
            string source = E(Server.With_Host(http, (string)(video["link"] ?? video["file_url"])));
            return Html((string)video["title"], $"<video id=\"my_video_1_shaka_api\" src=\"{source}\" autoplay style=\"width:100%\"></video>"
                + $"<input type=\"hidden\" class=\"hiddenQuality\" value=\"Auto\"><div class=\"vjs-control-bar\"><button class=\"skip-back\">-10 s</button>"
                + $" <button class=\"vjs-menu-item-text\" data-src=\"{source}\">Auto</button></div><script>"
                + "var my_video_1_shaka_api = document.getElementById('my_video_1_shaka_api');"
                + "var player = { enterFullWindow: function () { my_video_1_shaka_api.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;background:#000'; } };"
                + "function $(selector) { var eq = /:eq\\((-?\\d+)\\)$/.exec(selector);"
                + " var list = Array.prototype.slice.call(document.querySelectorAll(eq ? selector.slice(0, eq.index) : selector));"
                + " if (eq) { list = list.slice(+eq[1]).slice(0, 1); }"
                + " list.append = function (html) { list.forEach(function (e) { e.insertAdjacentHTML('beforeend', html); }); return list; };"
                + " list.click = function () { list.forEach(function (e) { e.click(); }); return list; }; return list; }"
                + "$('.skip-back')[0].onclick = function () { my_video_1_shaka_api.currentTime -= 10; };"
                + "$('.vjs-menu-item-text').forEach(function (item) { item.onclick = function () { var time = my_video_1_shaka_api.currentTime;"
                + " my_video_1_shaka_api.src = item.dataset.src; my_video_1_shaka_api.currentTime = time; my_video_1_shaka_api.play(); }; });</script>");
        }

        private static IResult Html(string title, string body, int status = 200)
        {
            string page = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{E(title)}</title></head><body style=\"font-family:sans-serif\"><h1>{E(title)}</h1>{body}</body></html>";
            return Results.Content(page, "text/html", Encoding.UTF8, status);
        }

        private static string E(object text) => WebUtility.HtmlEncode(text?.ToString() ?? "");
    }
}
