// Stand-in for the web services the items call (a WordPress site with the WPVS plugin and its nordalix/v1/api,
// the YouTube Data API v3 and channel feeds, the Vimeo API, the iTunes search/lookup API, the Android app
// catalogue, SoundCloud user feeds), all on one host at 127.0.0.1, answering from the JSON files in data/.
// This file: start/stop, dispatch by path, and the helpers the services share.
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public partial class StubServer
    {
        WebApplication app;
        string dir;

        public string Url { get; private set; }

        public static StubServer Start(int port = 0)
        {
            var s = new StubServer { dir = Path.Combine(AppContext.BaseDirectory, "data") };
            s.Load();
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, EmbeddedLifetime>();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            s.app = builder.Build();
            s.app.Run(s.Handle);
            s.app.StartAsync().GetAwaiter().GetResult();
            s.Url = s.app.Urls.First().TrimEnd('/');
            return s;
        }

        // The host does not take over Ctrl+C/SIGTERM, so the process that started the server stops as usual.
        class EmbeddedLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken token) => Task.CompletedTask;
            public Task StopAsync(CancellationToken token) => Task.CompletedTask;
        }

        JsonNode Data(string name) => Touch(JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name))));

        // Parsed nodes fill in on first reading; reading all of them once here lets requests read them at the same time.
        static JsonNode Touch(JsonNode n)
        {
            foreach (var child in n is JsonObject o ? o.Select(p => p.Value) : n is JsonArray a ? a : Enumerable.Empty<JsonNode>()) Touch(child);
            return n;
        }

        void Load()
        {
            wp = Data("wordpress.json"); accounts = Data("accounts.json"); yt = Data("youtube.json");
            vimeo = Data("vimeo.json"); itunes = Data("itunes.json"); android = Data("android.json"); soundcloud = Data("soundcloud.json");
            users = accounts["users"].AsArray().Select(u => u.AsObject()).ToList();
        }

        Task Handle(HttpContext c)
        {
            string p = c.Request.Path.Value ?? "/";
            if (p.StartsWith("/wp-json/")) return WordPress(c, p.Substring(9).TrimEnd('/'));
            if (p.StartsWith("/youtube/v3/")) return YouTube(c, p.Substring(12).TrimEnd('/'));
            if (p == "/feeds/videos.xml") return YouTubeFeed(c);
            if (p == "/sw.js_data" || p == "/youtubei/v1/player") return YouTubePlayer(c, p);
            if (p.StartsWith("/media/yt/")) { c.Response.ContentType = "video/mp4"; return c.Response.Body.WriteAsync(Clip).AsTask(); }
            if (p.StartsWith("/vimeo/")) return Vimeo(c, p.Substring(6).TrimEnd('/'));
            if (p == "/itunes/lookup" || p == "/itunes/search") return ITunes(c, p.Substring(8));
            if (p == "/api/" || p == "/api") return Catalogue(c);
            if (p.StartsWith("/users/soundcloud:users:") && p.EndsWith("/sounds.rss")) return SoundCloud(c, p.Substring(24, p.Length - 35));
            if (p.StartsWith("/img/")) { c.Response.ContentType = "image/png"; return c.Response.Body.WriteAsync(Pixel).AsTask(); }
            return Json(c, 404, new JsonObject { ["code"] = "rest_no_route", ["message"] = "No route was found for " + c.Request.Method + " " + p + "." });
        }

        // Every picture the data names (under /img/) is this grey 1x1 PNG.
        static readonly byte[] Pixel = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGM4c+YMAATMAmU5mmUsAAAAAElFTkSuQmCC");

        static readonly JsonSerializerOptions Opts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        // Data strings starting "~/" are addresses on this server: they become absolute for the requested host.
        static Task Send(HttpContext c, int status, string body, string type)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = type;
            return c.Response.WriteAsync(body.Replace("~/", "http://" + c.Request.Host.Value + "/"));
        }

        static Task Json(HttpContext c, int status, JsonNode body) => Send(c, status, body.ToJsonString(Opts), "application/json; charset=UTF-8");

        static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

        static string S(JsonNode n, string key) => n?[key]?.ToString() ?? "";

        static long L(JsonNode n, string key) => n?[key] == null ? 0 : long.Parse(n[key].ToString());

        static JsonNode Clone(JsonNode n) => n?.DeepClone();

        // Every query word must occur in one of the texts (case-insensitive); an empty query matches all.
        static bool Matches(string query, params string[] texts)
        {
            string all = string.Join("\n", texts);
            return query.Split(new[] { ' ', '+' }, StringSplitOptions.RemoveEmptyEntries).All(w => all.Contains(w, StringComparison.OrdinalIgnoreCase));
        }

        static int? Int(string s, int fallback) => s == "" ? fallback : int.TryParse(s, out int v) ? v : null;

        static string Hex(byte[] b) => Convert.ToHexString(b).ToLowerInvariant();

        static string Slug(string title) => string.Join("-", new string(WebUtility.HtmlDecode(title).ToLowerInvariant().Where(ch => ch != '\'' && ch != '\u2019').Select(ch => char.IsLetterOrDigit(ch) ? ch : ' ').ToArray()).Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }
}
