// Stand-in for the learning platform's server that the WelneNia client talks to (not the real platform).
// Run: dotnet run --project stubs/Api_Server -- [--port 5080] [--mqtt-port 1883] [--cdn-port 5443] [--data FILE]
//   --port       HTTP port on 127.0.0.1: REST API (POST /api/{name}), poll/doubt socket API (POST /socket/...),
//                web pages (/web/..., /website/...), the DRM player page (/window_player/), S3 (/s3/{bucket}/{key}),
//                Firebase REST (/firebase/{path}.json), files (/static/{file}). Default 5080.
//   --mqtt-port  MQTT broker port for live chat. Default 1883.
//   --cdn-port   HTTPS port of the CloudFront stand-in, GET /{key}. Default 5443. Its self-signed certificate is
//                made on first start and kept beside the program as cloudfront.pfx (and cloudfront.cer to trust).
//   --data       data file. Default: data.json beside the program.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Api_Server;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Newtonsoft.Json.Linq;

var server = await Server.Start(args);
await server.WaitForShutdownAsync();

namespace Api_Server
{
    public static class Server
    {
        /// <summary>Builds the server from the arguments above and starts it (HTTP, HTTPS CDN, MQTT broker).</summary>
        public static async Task<WebApplication> Start(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            int port = builder.Configuration.GetValue("port", 5080);
            int mqtt_port = builder.Configuration.GetValue("mqtt-port", 1883);
            int cdn_port = builder.Configuration.GetValue("cdn-port", 5443);
            string data_file = builder.Configuration.GetValue("data", Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                kestrel.Listen(IPAddress.Loopback, port);
                kestrel.Listen(IPAddress.Loopback, cdn_port, o => o.UseHttps(Cdn_Certificate(Path.Combine(AppContext.BaseDirectory, "cloudfront.pfx"))));
            });
            var app = builder.Build();
            var platform = new Platform(data_file, mqtt_port);

            app.MapPost("/api/{name}", async (string name, HttpContext http) =>
            {
                string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                return Json(http, platform.Call(name, http.Request.Headers["jwt"], string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body)));
            });
            app.Map_Web_Pages(platform);
            app.Map_Object_Store(cdn_port);
            app.Map_Firebase();
            platform.Put_Firebase_Polls();
            app.Map_Poll_Socket(platform);
            // static/hls: an HLS master playlist, its media playlists and their MPEG-TS segments.
            var types = new FileExtensionContentTypeProvider();
            types.Mappings[".m3u8"] = "application/vnd.apple.mpegurl";
            types.Mappings[".ts"] = "video/mp2t";
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "static")), RequestPath = "/static", ContentTypeProvider = types });
            await Mqtt_Broker.Start_Mqtt_Broker(mqtt_port);
            await app.StartAsync();
            return app;
        }

        /// <summary>The reply as JSON, with "{host}" made this server's own address.</summary>
        public static IResult Json(HttpContext http, JToken reply)
        {
            return Results.Content(With_Host(http, reply.ToString()), "application/json");
        }

        /// <summary>The text with "{host}" made this server's own address.</summary>
        public static string With_Host(HttpContext http, string text)
        {
            return text.Replace("{host}", $"{http.Request.Scheme}://{http.Request.Host}");
        }

        private static X509Certificate2 Cdn_Certificate(string path)
        {
            if (!File.Exists(path))
            {
                using (var key = RSA.Create(2048))
                {
                    var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddIpAddress(IPAddress.Loopback);
                    names.AddDnsName("localhost");
                    request.CertificateExtensions.Add(names.Build());
                    using (var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5)))
                    {
                        File.WriteAllBytes(path, certificate.Export(X509ContentType.Pfx));
                        File.WriteAllBytes(Path.ChangeExtension(path, ".cer"), certificate.Export(X509ContentType.Cert));
                    }
                }
            }
            return X509CertificateLoader.LoadPkcs12FromFile(path, null);
        }
    }
}
