// Stands in for the platform's poll/doubt API of the live chat (live_chat.pollSocketUrl = {host}/socket), no token:
// POST /socket/managePoll {type: GET_POLL | UPDATE_POLL | GET_LEADERBOARD, poll_id, user_id, name, attempted, timeleft},
// POST /socket/manageDoubt/getDoubts {user_id, video_id} and /socket/manageDoubt/upVotes {user_id, video_id, upvoted_key}.
// Works on data.json's polls, poll_answers and doubts, kept in memory with the rest of Platform's state.
// The polls of videos that chat over Firebase are also put into the Firebase chat tree, where the player reads them.
using Newtonsoft.Json.Linq;

namespace Api_Server
{
    public static class Poll_Socket
    {
        public static void Map_Poll_Socket(this WebApplication app, Platform platform)
        {
            app.MapPost("/socket/{**name}", async (string name, HttpContext http) =>
            {
                var reply = platform.Socket_Call(name, JObject.Parse(await new StreamReader(http.Request.Body).ReadToEndAsync()));
                return reply != null ? Server.Json(http, reply) : Results.NotFound();
            });
        }
    }

    public partial class Platform
    {
        /// <summary>One call of the poll/doubt API; null for an unknown one.</summary>
        public JObject Socket_Call(string name, JObject p)
        {
            string user_id = (string)p["user_id"];
            lock (Db)
            {
                var doubts = Db["doubts"][(string)p["video_id"] ?? ""];
                switch (name)
                {
                    case "managePoll":
                        var poll = Poll((string)p["poll_id"]);
                        if (poll == null)
                        {
                            return new JObject { ["message"] = "Poll not found." };
                        }
                        switch ((string)p["type"])
                        {
                            case "GET_POLL":
                                return new JObject { ["data"] = new JObject { ["message"] = Poll_View(poll, user_id) } };
                            case "GET_LEADERBOARD":
                                return new JObject { ["data"] = Leaderboard(poll) };
                            case "UPDATE_POLL":
                                // The first answer counts.
                                if (!Poll_Answers(poll).Any(a => (string)a["user_id"] == user_id))
                                {
                                    ((JArray)Db["poll_answers"]).Add(new JObject
                                    {
                                        ["poll_id"] = poll["id"], ["user_id"] = user_id, ["name"] = p["name"], ["profile_picture"] = "{host}/static/logo.png",
                                        ["attempted"] = p["attempted"], ["timeleft"] = p["timeleft"]
                                    });
                                }
                                return new JObject { ["message"] = "Answer saved." };
                        }
                        return null;
                    case "manageDoubt/getDoubts":
                        return new JObject
                        {
                            ["state"] = doubts?["state"] ?? "unPublishDoubt",
                            ["data"] = new JArray((doubts?["list"] ?? new JArray()).Select(d =>
                            {
                                var view = (JObject)d.DeepClone();
                                view.Remove("upvoted_by");
                                view["upvotes"] = d["upvoted_by"].Count().ToString();
                                view["is_upVoted"] = d["upvoted_by"].Any(u => (string)u == user_id) ? "1" : "0";
                                return view;
                            }))
                        };
                    case "manageDoubt/upVotes":
                        if (doubts == null)
                        {
                            return new JObject { ["message"] = "No doubts for this video." };
                        }
                        var keys = ((string)p["upvoted_key"] ?? "").Split(',');
                        foreach (var doubt in doubts["list"])
                        {
                            var upvoted_by = (JArray)doubt["upvoted_by"];
                            upvoted_by.FirstOrDefault(u => (string)u == user_id)?.Remove();
                            if (keys.Contains((string)doubt["key"]))
                            {
                                upvoted_by.Add(user_id);
                            }
                        }
                        return new JObject { ["message"] = "Your upvotes are saved." };
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Puts the polls of the videos that chat over Firebase into the chat tree, at
        /// {firebase_root}/{chat_node}/Poll/{firebase_key} with their answer counts, where the player takes and shows them.
        /// </summary>
        public void Put_Firebase_Polls()
        {
            lock (Db)
            {
                foreach (var poll in Db["polls"])
                {
                    string path = Firebase_Poll_Path(poll);
                    if (path != null)
                    {
                        Firebase_Database.Put(path, Poll_View(poll, null));
                    }
                }
            }
        }

        // Where a poll lives in the Firebase chat tree; null when its video chats over MQTT.
        private string Firebase_Poll_Path(JToken poll)
        {
            var video = Find((string)poll["video_id"]);
            return video == null || (string)video["chat"] == "mqtt" ? null : $"{Setting("firebase_root")}/{video["chat_node"]}/Poll/{poll["firebase_key"]}";
        }

        // A poll by its id or its Firebase key.
        private JToken Poll(string key) => Db["polls"].FirstOrDefault(x => (string)x["id"] == key || (string)x["firebase_key"] == key);

        private IEnumerable<JToken> Poll_Answers(JToken poll) => Db["poll_answers"].Where(a => (string)a["poll_id"] == (string)poll["id"]);

        // The poll with its answer counts and the given user's answer.
        private JObject Poll_View(JToken poll, string user_id)
        {
            var view = (JObject)poll.DeepClone();
            var answers = Poll_Answers(poll).ToList();
            for (int option = 1; option <= 4; option++)
            {
                view["attempt_" + option] = answers.Count(a => (string)a["attempted"] == option.ToString()).ToString();
            }
            view["my_answer"] = (string)answers.FirstOrDefault(a => (string)a["user_id"] == user_id)?["attempted"] ?? "";
            return view;
        }

        // Right answers first, then more time left; a right answer scores its seconds left. For a Firebase poll the
        // right answers the players wrote under its users count too.
        private JArray Leaderboard(JToken poll)
        {
            bool Right(JToken a) => (string)a["attempted"] == (string)poll["answer"];
            string path = Firebase_Poll_Path(poll);
            var players = (path == null ? null : Firebase_Database.Read(path + "/users") as JObject)?.Properties().Select(u => new JObject
            {
                ["user_id"] = u.Value["id"], ["name"] = u.Value["name"], ["profile_picture"] = "{host}/static/logo.png", ["attempted"] = u.Value["answer"], ["timeleft"] = u.Value["timeleft"]
            });
            var answers = Poll_Answers(poll).Concat(players ?? new JObject[0]);
            return new JArray(answers.OrderByDescending(Right).ThenByDescending(a => (double)a["timeleft"]).Select((a, i) => new JObject
            {
                ["user_id"] = a["user_id"], ["name"] = a["name"], ["profile_picture"] = a["profile_picture"], ["rank"] = (i + 1).ToString(),
                ["points"] = Right(a) ? (string)a["timeleft"] : "0"
            }));
        }
    }
}
