// Stand-in for Amazon S3 and CloudFront. S3: path-style PUT/GET /s3/{bucket}/{key}, which AWSSDK.S3
// sends when the environment variable AWS_ENDPOINT_URL_S3 is http://127.0.0.1:{port}/s3 (an IP-address
// endpoint makes the SDK use path style); aws-chunked bodies are decoded, signatures are not checked.
// CloudFront: GET https://127.0.0.1:{cdn-port}/{key} returns the object. Objects live in memory for the run.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace Api_Server
{
    public static class Object_Store
    {
        private static readonly ConcurrentDictionary<string, (byte[] Body, string Type)> Objects = new ConcurrentDictionary<string, (byte[], string)>();

        public static void Map_Object_Store(this WebApplication app, int cdn_port)
        {
            app.MapPut("/s3/{bucket}/{**key}", async (string key, HttpContext http) =>
            {
                byte[] body = await Read_Body(http.Request);
                Objects[key] = (body, http.Request.ContentType ?? "application/octet-stream");
                http.Response.Headers.ETag = "\"" + Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant() + "\"";
                return Results.Ok();
            });
            app.MapGet("/s3/{bucket}/{**key}", (string key) => Get(key));
            app.MapGet("/{**key}", (string key) => Get(key)).RequireHost("*:" + cdn_port);
        }

        private static IResult Get(string key) => Objects.TryGetValue(key, out var o) ? Results.Bytes(o.Body, o.Type) : Results.NotFound();

        // aws-chunked: "<hex size>[;chunk-signature=...]\r\n<bytes>\r\n" ... "0...\r\n" then trailers.
        private static async Task<byte[]> Read_Body(HttpRequest request)
        {
            var raw = new MemoryStream();
            await request.Body.CopyToAsync(raw);
            byte[] b = raw.ToArray();
            if (!((string)request.Headers["x-amz-content-sha256"] ?? "").StartsWith("STREAMING") && !((string)request.Headers.ContentEncoding ?? "").Contains("aws-chunked"))
            {
                return b;
            }
            var body = new MemoryStream();
            for (int i = 0; ;)
            {
                int end = Array.IndexOf(b, (byte)'\n', i);
                int size = Convert.ToInt32(Encoding.ASCII.GetString(b, i, end - i).Split(';')[0].Trim(), 16);
                if (size == 0)
                {
                    return body.ToArray();
                }
                body.Write(b, end + 1, size);
                i = end + 1 + size + 2;
            }
        }
    }
}
