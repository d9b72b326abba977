// Stands in for FirebaseDatabase.net's Firebase.Database.Query extensions (package not served): the calls the chat
// controls make, over the REST protocol: GET/PUT/POST on {path}.json and the text/event-stream GET for AsObservable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database.Streaming;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database.Query
{
    public static class QueryExtensions
    {
        public static ChildQuery Child(this ChildQuery query, string path)
        {
            return new ChildQuery(query.Client, query.Path + "/" + path.Trim('/'), false);
        }

        /// The next OnceAsync reads only the child keys (each as true).
        public static ChildQuery Shallow(this ChildQuery query)
        {
            return new ChildQuery(query.Client, query.Path, true);
        }

        /// Pushes a new child; the server names it with a time-ordered key starting with '-' (so keys are never made here).
        public static async Task<FirebaseObject<T>> PostAsync<T>(this ChildQuery query, T obj, bool generateKeyOffline = true)
        {
            JToken answer = await query.Client.Send(HttpMethod.Post, query.Path, false, JsonConvert.SerializeObject(obj)).ConfigureAwait(false);
            return new FirebaseObject<T>((string)answer["name"], obj);
        }

        /// Writes raw JSON: PutAsync("1") stores the number 1.
        public static Task PutAsync(this ChildQuery query, string json)
        {
            return query.Client.Send(HttpMethod.Put, query.Path, false, json);
        }

        public static Task PutAsync<T>(this ChildQuery query, T obj)
        {
            return query.PutAsync(JsonConvert.SerializeObject(obj));
        }

        /// One item per child of the node (none for a leaf or a missing node).
        public static async Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>(this ChildQuery query)
        {
            JToken node = await query.Client.Send(HttpMethod.Get, query.Path, query.Is_Shallow, null).ConfigureAwait(false);
            return (node as JObject)?.Properties().Select(child => new FirebaseObject<T>(child.Name, ChildQuery.Convert<T>(child.Value))).ToList()
                ?? new List<FirebaseObject<T>>();
        }

        public static async Task<T> OnceSingleAsync<T>(this ChildQuery query)
        {
            return ChildQuery.Convert<T>(await query.Client.Send(HttpMethod.Get, query.Path, false, null).ConfigureAwait(false));
        }

        /// Streams the node: the first snapshot as one event per child (a leaf node as one event keyed by its own name),
        /// then each changed child. Events come on pool threads; a broken stream is opened again a second later.
        public static IObservable<FirebaseEvent<T>> AsObservable<T>(this ChildQuery query)
        {
            return Observable.Create<FirebaseEvent<T>>(async (observer, cancel) =>
            {
                while (true)
                {
                    try
                    {
                        await Listen(query, observer, cancel).ConfigureAwait(false);
                    }
                    catch (Exception) when (!cancel.IsCancellationRequested)
                    {
                    }
                    await Task.Delay(1000, cancel).ConfigureAwait(false);
                }
            });
        }

        private static async Task Listen<T>(ChildQuery query, IObserver<FirebaseEvent<T>> observer, CancellationToken cancel)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, query.Client.Url(query.Path, false)))
            {
                request.Headers.Accept.ParseAdd("text/event-stream");
                using (var response = await FirebaseClient.Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (var reader = new StreamReader(await response.Content.ReadAsStreamAsync(cancel).ConfigureAwait(false)))
                    {
                        string event_name = null;
                        string line;
                        while ((line = await reader.ReadLineAsync(cancel).ConfigureAwait(false)) != null)
                        {
                            if (line.StartsWith("event:"))
                            {
                                event_name = line.Substring(6).Trim();
                            }
                            else if (line.StartsWith("data:") && (event_name == "put" || event_name == "patch"))
                            {
                                JObject change = JObject.Parse(line.Substring(5));
                                await Raise_Changes(query, observer, event_name, (string)change["path"], change["data"]).ConfigureAwait(false);
                            }
                        }
                    }
                }
            }
        }

        private static async Task Raise_Changes<T>(ChildQuery query, IObserver<FirebaseEvent<T>> observer, string event_name, string path, JToken data)
        {
            string[] segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (event_name == "put" && segments.Length == 0)
            {
                if (data is JObject children)
                {
                    foreach (var child in children.Properties())
                    {
                        Raise(observer, child.Name, child.Value);
                    }
                }
                else if (data.Type != JTokenType.Null)
                {
                    Raise(observer, query.Path.Substring(query.Path.LastIndexOf('/') + 1), data);
                }
            }
            else if (event_name == "put" && segments.Length == 1)
            {
                Raise(observer, segments[0], data);
            }
            else
            {
                // A change deeper inside children (or a patch): read those children again whole.
                var keys = segments.Length == 0 ? ((JObject)data).Properties().Select(child => child.Name).ToList() : new List<string> { segments[0] };
                foreach (string key in keys)
                {
                    Raise(observer, key, await query.Client.Send(HttpMethod.Get, query.Path + "/" + key, false, null).ConfigureAwait(false));
                }
            }
        }

        private static void Raise<T>(IObserver<FirebaseEvent<T>> observer, string key, JToken value)
        {
            var type = value.Type == JTokenType.Null ? FirebaseEventType.Delete : FirebaseEventType.InsertOrUpdate;
            observer.OnNext(new FirebaseEvent<T>(key, ChildQuery.Convert<T>(value), type));
        }
    }
}
