// Stands in for the Firebase Realtime Database the chat controls use: its REST protocol under /firebase/{path}.json on
// one JSON tree in memory (GET with ?shallow=true, PUT, POST, PATCH, DELETE, and GET with Accept: text/event-stream).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class Firebase_Database
{
    private static readonly object Lock = new object();
    private static JObject Root = new JObject();
    private static readonly List<(string[] Path, Channel<string> Events)> Listeners = new List<(string[] Path, Channel<string> Events)>();
    private static long Last_Key_Stamp;

    public static void Map_Firebase(this WebApplication app)
    {
        app.Map("/firebase/{**path}", Handle);
    }

    private static async Task Handle(HttpContext context, string path)
    {
        path = path ?? "";
        string[] segments = (path.EndsWith(".json") ? path.Substring(0, path.Length - 5) : path).Split('/', StringSplitOptions.RemoveEmptyEntries);
        string method = context.Request.Method;
        if (method == "GET" && context.Request.Headers.Accept.ToString().Contains("text/event-stream"))
        {
            await Stream(context, segments);
            return;
        }
        JToken body = method == "GET" || method == "DELETE" ? null : JToken.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync());
        string answer;
        lock (Lock)
        {
            answer = Apply(method, segments, body, context.Request.Query["shallow"] == "true");
        }
        if (answer == null)
        {
            context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
            return;
        }
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync(answer);
    }

    /// Writes a value at a path ("a/b/c") as a PUT does; the server puts its start-up data in this way.
    public static void Put(string path, JToken value)
    {
        lock (Lock)
        {
            Apply("PUT", path.Split('/'), value, false);
        }
    }

    /// The value at a path ("a/b/c"), or null.
    public static JToken Read(string path)
    {
        lock (Lock)
        {
            return Get(path.Split('/'))?.DeepClone();
        }
    }

    /// Runs one REST call on the tree (under Lock); answers the JSON text, or null for an unknown method.
    private static string Apply(string method, string[] segments, JToken body, bool shallow)
    {
        switch (method)
        {
            case "GET":
                JToken node = Get(segments);
                return Json(shallow && node is JObject children ? new JObject(children.Properties().Select(child => new JProperty(child.Name, true))) : node);
            case "PUT":
                Set(segments, body);
                Notify("put", segments, body);
                return Json(body);
            case "POST":
                // Push key: '-' and a fixed-width hex time stamp, so keys sort in the order they were made.
                long stamp = Math.Max(DateTime.UtcNow.Ticks, Last_Key_Stamp + 1);
                Last_Key_Stamp = stamp;
                string key = "-" + stamp.ToString("x16");
                Set(segments.Append(key).ToArray(), body);
                Notify("put", segments.Append(key).ToArray(), body);
                return Json(new JObject { ["name"] = key });
            case "PATCH":
                foreach (var child in ((JObject)body).Properties())
                {
                    Set(segments.Append(child.Name).ToArray(), child.Value);
                }
                Notify("patch", segments, body);
                return Json(body);
            case "DELETE":
                Set(segments, null);
                Notify("put", segments, null);
                return "null";
            default:
                return null;
        }
    }

    private static JToken Get(string[] segments)
    {
        JToken node = Root;
        foreach (string segment in segments)
        {
            node = (node as JObject)?[segment];
        }
        return node;
    }

    /// Writes a value at the path (null or JSON null removes it), making the parent objects on the way.
    private static void Set(string[] segments, JToken value)
    {
        bool remove = value == null || value.Type == JTokenType.Null;
        if (segments.Length == 0)
        {
            Root = remove ? new JObject() : value as JObject ?? Root;
            return;
        }
        JObject parent = Root;
        foreach (string segment in segments.Take(segments.Length - 1))
        {
            if (!(parent[segment] is JObject child))
            {
                child = new JObject();
                parent[segment] = child;
            }
            parent = child;
        }
        if (remove)
        {
            parent.Remove(segments[segments.Length - 1]);
        }
        else
        {
            parent[segments[segments.Length - 1]] = value;
        }
    }

    /// Tells each stream about a write: with the path relative to the stream's node if the write lies inside it,
    /// or as a fresh "put" of the whole node if the write replaced one of its parents.
    private static void Notify(string event_name, string[] segments, JToken data)
    {
        foreach (var listener in Listeners)
        {
            if (Starts_With(segments, listener.Path))
            {
                listener.Events.Writer.TryWrite(Event(event_name, segments.Skip(listener.Path.Length), data));
            }
            else if (Starts_With(listener.Path, segments))
            {
                listener.Events.Writer.TryWrite(Event("put", new string[0], Get(listener.Path)));
            }
        }
    }

    private static bool Starts_With(string[] path, string[] prefix)
    {
        return path.Length >= prefix.Length && path.Take(prefix.Length).SequenceEqual(prefix);
    }

    private static string Event(string event_name, IEnumerable<string> relative_path, JToken data)
    {
        var change = new JObject { ["path"] = "/" + string.Join("/", relative_path), ["data"] = data ?? JValue.CreateNull() };
        return "event: " + event_name + "\ndata: " + Json(change) + "\n\n";
    }

    private static string Json(JToken token)
    {
        return token?.ToString(Formatting.None) ?? "null";
    }

    /// The event stream: the node as it is now, then every change under it, until the client goes.
    private static async Task Stream(HttpContext context, string[] segments)
    {
        var listener = (Path: segments, Events: Channel.CreateUnbounded<string>());
        lock (Lock)
        {
            Listeners.Add(listener);
            listener.Events.Writer.TryWrite(Event("put", new string[0], Get(segments)));
        }
        context.Response.ContentType = "text/event-stream";
        try
        {
            await foreach (string text in listener.Events.Reader.ReadAllAsync(context.RequestAborted))
            {
                await context.Response.WriteAsync(text);
                await context.Response.Body.FlushAsync();
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            lock (Lock)
            {
                Listeners.Remove(listener);
            }
        }
    }
}
