// Stand-in for the Vimeo API (served under /vimeo with the API's paths: /me|/users/{id} albums, projects and
// their videos, /videos/{id}; page, per_page, sort=alphabetical; answers {paging, data}),
// answering from data/vimeo.json.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public partial class StubServer
    {
        JsonNode vimeo;

        IEnumerable<JsonNode> VmAll(string key) => vimeo[key].AsArray();

        static Task VmError(HttpContext c, int status, string message) => Json(c, status, new JsonObject { ["error"] = message });

        /// <summary>
        /// Each size has only width and link, where Vimeo's picture sizes also carry height.
        /// </summary>
        static JsonObject Pictures(string key) => new JsonObject
        {
            ["sizes"] = new JsonArray(new[] { (295, 166), (640, 360), (1280, 720) }
                .Select(s => (JsonNode)new JsonObject { ["width"] = s.Item1, ["link"] = $"~/img/vimeo/{key}-{s.Item1}x{s.Item2}.jpg" }).ToArray())
        };

        JsonObject VmVideo(JsonNode v)
        {
            long id = L(v, "id");
            var o = new JsonObject
            {
                ["uri"] = "/videos/" + id, ["name"] = S(v, "name"), ["description"] = S(v, "description"),
                ["link"] = "https://vimeo.com/" + id, ["created_time"] = S(v, "created_time"), ["pictures"] = Pictures("v" + id)
            };
            // Files are given only for the videos the data marks (as the API gives them only to the owner's plan).
            if (v["files"] != null)
                o["files"] = new JsonArray(new[] { "1080p", "540p" }.Select(f => (JsonNode)new JsonObject { ["link"] = $"~/media/vimeo/{id}-{f}.mp4" }).ToArray());
            return o;
        }

        JsonObject VmContainer(string kind, JsonNode x)
        {
            long id = L(x, "id"), user = L(x, "user");
            var o = new JsonObject { ["uri"] = $"/users/{user}/{kind}/{id}", ["name"] = S(x, "name"), ["created_time"] = S(x, "created_time") };
            if (kind == "albums")
            {
                o["description"] = S(x, "description");
                o["pictures"] = Pictures("a" + id);
            }
            return o;
        }

        Task Vimeo(HttpContext c, string path)
        {
            // Any non-empty bearer token is accepted here, whereas the Vimeo API accepts only a
            // token it issued and answers 401 to any other.
            if (!c.Request.Headers.Authorization.ToString().StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || c.Request.Headers.Authorization.ToString().Length < 8)
                return VmError(c, 401, "You must provide a valid authenticated access token.");
            var s = path.Trim('/').Split('/');
            if (s.Length == 2 && s[0] == "videos")
            {
                var v = VmAll("videos").FirstOrDefault(x => S(x, "id") == s[1]);
                return v == null ? VmError(c, 404, "The requested video couldn't be found.") : Json(c, 200, VmVideo(v));
            }
            long user = s[0] == "me" ? L(vimeo, "me") : s.Length > 1 && s[0] == "users" && long.TryParse(s[1], out long u) ? u : -1;
            var rest = s.Skip(s[0] == "me" ? 1 : 2).ToArray();
            if (user < 0 || rest.Length == 0 || (rest[0] != "albums" && rest[0] != "projects")) return VmError(c, 404, "The requested page couldn't be found.");
            if (!VmAll("users").Any(x => L(x, "id") == user)) return VmError(c, 404, "The requested user couldn't be found.");
            var mine = VmAll(rest[0]).Where(x => L(x, "user") == user);
            if (rest.Length == 1) return VmPage(c, path, mine.Select(x => VmContainer(rest[0], x)), true);
            var box = mine.FirstOrDefault(x => S(x, "id") == rest[1]);
            if (box == null || rest.Length != 3 || rest[2] != "videos")
                return VmError(c, 404, $"The requested {(rest[0] == "albums" ? "album" : "project")} couldn't be found.");
            return VmPage(c, path, box["videos"].AsArray().Select(id => VmVideo(VmAll("videos").First(v => L(v, "id") == (long)id))), false);
        }

        // One page of a list, by name when asked (else newest first), with the next page's link in the API's own paths.
        static Task VmPage(HttpContext c, string path, IEnumerable<JsonObject> all, bool byDate)
        {
            int? page = Int(Q(c, "page"), 1), per = Int(Q(c, "per_page"), 25);
            if (page == null || page < 1 || per == null || per < 1 || per > 100) return VmError(c, 400, "The parameters passed to this API endpoint didn't pass Vimeo's validation.");
            // Sort values other than alphabetical are ignored and direction is not read, while the
            // Vimeo API honours both.
            var list = Q(c, "sort") == "alphabetical" ? all.OrderBy(x => S(x, "name").ToLowerInvariant()).ToList() : byDate ? all.OrderByDescending(x => S(x, "created_time")).ToList() : all.ToList();
            string next = path + "?" + string.Join("&", c.Request.Query.Where(q => q.Key != "page").Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value.ToString())).Prepend("page=" + (page + 1)));
            // The answer holds only paging.next, whereas Vimeo also gives total, page and per_page
            // and the previous, first and last links.
            return Json(c, 200, new JsonObject
            {
                ["paging"] = new JsonObject { ["next"] = page * per < list.Count ? next : null },
                ["data"] = new JsonArray(list.Skip((page.Value - 1) * per.Value).Take(per.Value).ToArray())
            });
        }
    }
}
