// Stands in for FirebaseDatabase.net's Firebase.Database types (package not served): the calls the chat controls make,
// spoken as the Realtime Database REST protocol ({base}/{path}.json) over HttpClient with Newtonsoft.Json.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        // Streams read past HttpClient.Timeout (it covers only the headers with ResponseHeadersRead).
        internal static readonly HttpClient Http = new HttpClient();
        private readonly string Base_Url;

        public FirebaseClient(string baseUrl)
        {
            Base_Url = baseUrl.TrimEnd('/');
        }

        public ChildQuery Child(string path)
        {
            return new ChildQuery(this, path.Trim('/'), false);
        }

        internal string Url(string path, bool shallow)
        {
            return Base_Url + "/" + path + ".json" + (shallow ? "?shallow=true" : "");
        }

        /// Sends one REST call; answers the JSON the server returns.
        internal async Task<JToken> Send(HttpMethod method, string path, bool shallow, string json)
        {
            using (var request = new HttpRequestMessage(method, Url(path, shallow)))
            {
                if (json != null)
                {
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }
                using (var response = await Http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return JToken.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }
    }

    /// A database location; built with Child, used through the extensions in Firebase.Database.Query.
    public class ChildQuery
    {
        internal readonly FirebaseClient Client;
        internal readonly string Path;
        internal readonly bool Is_Shallow;

        internal ChildQuery(FirebaseClient client, string path, bool shallow)
        {
            Client = client;
            Path = path;
            Is_Shallow = shallow;
        }

        /// Reads a JSON value as T; a non-leaf read as string gives its JSON text.
        internal static T Convert<T>(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return default(T);
            }
            if (typeof(T) == typeof(string) && !(token is JValue))
            {
                return (T)(object)token.ToString(Newtonsoft.Json.Formatting.None);
            }
            return token.ToObject<T>();
        }
    }

    public class FirebaseObject<T>
    {
        public string Key { get; }
        public T Object { get; }

        internal FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }
    }
}
