// Stand-in for the iTunes Search API (/itunes/lookup, /itunes/search), the Android app catalogue API
// (/api/?_method=getAndroidApps&publisher=|app=) and SoundCloud user feeds
// (/users/soundcloud:users:{id}/sounds.rss, RSS with the itunes namespace), answering from
// data/itunes.json, data/android.json and data/soundcloud.json.
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public partial class StubServer
    {
        JsonNode itunes, android, soundcloud;

        static string PrimaryId(JsonNode x) => S(x, S(x, "wrapperType") == "artist" ? "artistId" : "trackId");

        // The results a media or entity value selects: the code asks only for software.
        static bool OfKind(string kind, JsonNode x) => kind == "software" && S(x, "wrapperType") == "software";

        Task ITunes(HttpContext c, string call)
        {
            var all = itunes["results"].AsArray();
            int? limit = Int(Q(c, "limit"), 50);
            string entity = Q(c, "entity"), term = Q(c, "term");
            if (limit == null || limit < 1) return Json(c, 400, new JsonObject { ["errorMessage"] = "Invalid value(s) for key(s): [limit]" });
            var results = new List<JsonNode>();
            if (call == "lookup")
            {
                var ids = Q(c, "id").Split(',', StringSplitOptions.RemoveEmptyEntries);
                if (ids.Length == 0 || ids.Any(i => !long.TryParse(i, out _))) return Json(c, 400, new JsonObject { ["errorMessage"] = "Invalid value(s) for key(s): [id]" });
                foreach (var id in ids)
                {
                    var main = all.FirstOrDefault(x => PrimaryId(x) == id);
                    if (main == null) continue;
                    results.Add(main);
                    if (entity != "") results.AddRange(all.Where(x => x != main && OfKind(entity, x) && S(x, "artistId") == id).Take(limit.Value));
                }
            }
            else
            {
                // A media or entity other than software finds nothing here, whereas the iTunes API
                // returns results of the kind asked for.
                var hits = all.Where(x => term != "" && OfKind(entity != "" ? entity : Q(c, "media"), x) && Matches(term, S(x, "trackName"), S(x, "artistName")));
                results.AddRange(hits.Take(Math.Min(limit.Value, 200)));
            }
            return Json(c, 200, new JsonObject { ["resultCount"] = results.Count, ["results"] = new JsonArray(results.Select(Clone).ToArray()) });
        }

        Task Catalogue(HttpContext c)
        {
            if (Q(c, "_method") != "getAndroidApps") return Json(c, 400, new JsonObject { ["error"] = "Unknown _method." });
            var apps = android["apps"].AsArray();
            if (Q(c, "app") != "")
            {
                var app = apps.FirstOrDefault(a => S(a, "id") == Q(c, "app"));
                return app == null ? Json(c, 404, new JsonObject { ["error"] = "No app " + Q(c, "app") + "." }) : Json(c, 200, Clone(app));
            }
            if (Q(c, "publisher") == "") return Json(c, 400, new JsonObject { ["error"] = "Give publisher or app." });
            // The app the list is shown in (parent) is left out.
            var list = apps.Where(a => string.Equals(S(a, "publisher_id"), Q(c, "publisher"), StringComparison.OrdinalIgnoreCase) && S(a, "id") != Q(c, "parent"))
                .OrderByDescending(a => L(a, "status_unix_timestamp")).Select(Clone).ToArray();
            return Json(c, 200, new JsonObject { ["results"] = new JsonArray(list) });
        }

        // The user's tracks, newest first, as SoundCloud's podcast RSS.
        Task SoundCloud(HttpContext c, string id)
        {
            var u = soundcloud["users"].AsArray().FirstOrDefault(x => S(x, "id") == id);
            if (u == null) return Send(c, 404, "Not Found", "text/plain");
            XNamespace it = "http://www.itunes.com/dtds/podcast-1.0.dtd", atom = "http://www.w3.org/2005/Atom";
            var tracks = u["tracks"].AsArray().OrderByDescending(t => S(t, "published")).ToList();
            // Items carry only title, link, summary and image, with no enclosure or pubDate,
            // unlike SoundCloud's podcast feed, which gives each track's audio file and
            // publication date.
            var channel = new XElement("channel",
                new XElement("title", S(u, "title")), new XElement("link", S(u, "link")), new XElement("description", S(u, "description")),
                new XElement("image", new XElement("url", $"~/img/soundcloud/u{id}-3000x3000.jpg")),
                tracks.Select(t => new XElement("item",
                    new XElement("title", S(t, "title")), new XElement("link", S(u, "link") + "/" + S(t, "slug")), new XElement(it + "summary", S(t, "summary")),
                    new XElement(it + "image", new XAttribute("href", $"~/img/soundcloud/t{S(t, "id")}-3000x3000.jpg")))));
            var rss = new XElement("rss", new XAttribute("version", "2.0"), new XAttribute(XNamespace.Xmlns + "itunes", it), new XAttribute(XNamespace.Xmlns + "atom", atom), channel);
            return Send(c, 200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + rss, "application/rss+xml; charset=utf-8");
        }
    }
}
