// Stand-in for the Vimeo API (served under /vimeo with the API's paths: /me|/users/{id} albums, projects and
// their videos, /videos/{id}; page, per_page, sort, direction; answers {total, page, per_page, paging, data}),
// answering from data/vimeo.json.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public partial class StubServer
    {
        JsonNode vimeo;

        IEnumerable<JsonNode> VmAll(string key) => vimeo[key].AsArray();

        static Task VmError(HttpContext c, int status, string message, int code) =>
            Json(c, status, new JsonObject { ["error"] = message, ["link"] = null, ["developer_message"] = message, ["error_code"] = code });

        JsonObject VmUser(long id) => new JsonObject
        {
            ["uri"] = "/users/" + id, ["name"] = S(VmAll("users").First(u => L(u, "id") == id), "name"), ["link"] = "https://vimeo.com/user" + id
        };

        static JsonObject Pictures(string uri, string key) => new JsonObject
        {
            ["uri"] = uri, ["active"] = true, ["type"] = "custom", ["base_link"] = $"~/img/vimeo/{key}.jpg",
            ["sizes"] = new JsonArray(new[] { (100, 75), (200, 150), (295, 166), (640, 360), (1280, 720), (1920, 1080) }
                .Select(s => (JsonNode)new JsonObject { ["width"] = s.Item1, ["height"] = s.Item2, ["link"] = $"~/img/vimeo/{key}-{s.Item1}x{s.Item2}.jpg" }).ToArray())
        };

        JsonObject VmVideo(JsonNode v)
        {
            long id = L(v, "id");
            var o = new JsonObject
            {
                ["uri"] = "/videos/" + id, ["name"] = S(v, "name"), ["description"] = S(v, "description"), ["type"] = "video",
                ["link"] = "https://vimeo.com/" + id, ["player_embed_url"] = "https://player.vimeo.com/video/" + id, ["duration"] = L(v, "duration"),
                ["width"] = 1920, ["height"] = 1080, ["language"] = "en", ["created_time"] = S(v, "created_time"), ["modified_time"] = S(v, "created_time"),
                ["release_time"] = S(v, "created_time"), ["pictures"] = Pictures($"/videos/{id}/pictures/{id + 1}", "v" + id),
                ["user"] = VmUser(L(v, "user")), ["status"] = "available"
            };
            // Files are given only for the videos the data marks (as the API gives them only to the owner's plan).
            if (v["files"] != null)
                o["files"] = new JsonArray(new[] { ("hd", "1080p", 1920, 1080), ("sd", "540p", 960, 540) }.Select(f => (JsonNode)new JsonObject
                {
                    ["quality"] = f.Item1, ["rendition"] = f.Item2, ["type"] = "video/mp4", ["width"] = f.Item3, ["height"] = f.Item4,
                    ["link"] = $"~/media/vimeo/{id}-{f.Item2}.mp4", ["created_time"] = S(v, "created_time"), ["fps"] = 25, ["public_name"] = f.Item2
                }).ToArray());
            return o;
        }

        JsonObject VmContainer(string kind, JsonNode x)
        {
            long id = L(x, "id"), user = L(x, "user");
            var videos = x["videos"].AsArray().Select(v => (long)v).ToList();
            var o = new JsonObject
            {
                ["uri"] = $"/users/{user}/{kind}/{id}", ["name"] = S(x, "name"), ["created_time"] = S(x, "created_time"), ["modified_time"] = S(x, "created_time"),
                ["user"] = VmUser(user),
                ["metadata"] = new JsonObject { ["connections"] = new JsonObject { ["videos"] = new JsonObject { ["uri"] = $"/users/{user}/{kind}/{id}/videos", ["options"] = new JsonArray("GET"), ["total"] = videos.Count } } }
            };
            if (kind == "albums")
            {
                o["description"] = S(x, "description"); o["link"] = "https://vimeo.com/showcase/" + id; o["privacy"] = new JsonObject { ["view"] = "anybody" };
                o["duration"] = VmAll("videos").Where(v => videos.Contains(L(v, "id"))).Sum(v => L(v, "duration"));
                o["pictures"] = Pictures($"/users/{user}/albums/{id}/pictures/{id + 1}", "a" + id);
            }
            return o;
        }

        Task Vimeo(HttpContext c, string path)
        {
            if (!c.Request.Headers.Authorization.ToString().StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || c.Request.Headers.Authorization.ToString().Length < 8)
                return VmError(c, 401, "You must provide a valid authenticated access token.", 8003);
            var s = path.Trim('/').Split('/');
            if (s.Length == 2 && s[0] == "videos")
            {
                var v = VmAll("videos").FirstOrDefault(x => S(x, "id") == s[1]);
                return v == null ? VmError(c, 404, "The requested video couldn't be found.", 5000) : Json(c, 200, VmVideo(v));
            }
            long user = s[0] == "me" ? L(vimeo, "me") : s.Length > 1 && s[0] == "users" && long.TryParse(s[1], out long u) ? u : -1;
            var rest = s.Skip(s[0] == "me" ? 1 : 2).ToArray();
            if (user < 0 || rest.Length == 0 || (rest[0] != "albums" && rest[0] != "projects")) return VmError(c, 404, "The requested page couldn't be found.", 5000);
            if (!VmAll("users").Any(x => L(x, "id") == user)) return VmError(c, 404, "The requested user couldn't be found.", 5000);
            var mine = VmAll(rest[0]).Where(x => L(x, "user") == user);
            if (rest.Length == 1) return VmPage(c, path, mine.Select(x => VmContainer(rest[0], x)), "date");
            var box = mine.FirstOrDefault(x => S(x, "id") == rest[1]);
            if (box == null || rest.Length > 3 || (rest.Length == 3 && rest[2] != "videos"))
                return VmError(c, 404, $"The requested {(rest[0] == "albums" ? "album" : "project")} couldn't be found.", 5000);
            if (rest.Length == 2) return Json(c, 200, VmContainer(rest[0], box));
            return VmPage(c, path, box["videos"].AsArray().Select(id => VmVideo(VmAll("videos").First(v => L(v, "id") == (long)id))), "manual");
        }

        // One page of a list, sorted as asked, with paging links in the API's own paths.
        static Task VmPage(HttpContext c, string path, IEnumerable<JsonObject> all, string defaultSort)
        {
            int? page = Int(Q(c, "page"), 1), per = Int(Q(c, "per_page"), 25);
            if (page == null || page < 1 || per == null || per < 1 || per > 100) return VmError(c, 400, "The parameters passed to this API endpoint didn't pass Vimeo's validation.", 2204);
            string sort = Q(c, "sort") == "" ? defaultSort : Q(c, "sort");
            bool desc = Q(c, "direction") == "" ? sort == "date" : Q(c, "direction") == "desc";
            Func<JsonObject, IComparable> key = sort switch
            {
                "alphabetical" => x => S(x, "name").ToLowerInvariant(),
                "date" => x => S(x, "created_time"),
                "duration" => x => L(x, "duration"),
                "videos" => x => L(x["metadata"]["connections"]["videos"], "total"),
                _ => null
            };
            var list = all.ToList();
            if (key != null) list = (desc ? list.OrderByDescending(key) : list.OrderBy(key)).ToList();
            int last = Math.Max(1, (list.Count + per.Value - 1) / per.Value);
            string Link(int p) => path + "?" + string.Join("&", c.Request.Query.Where(q => q.Key != "page").Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value.ToString())).Prepend("page=" + p));
            return Json(c, 200, new JsonObject
            {
                ["total"] = list.Count, ["page"] = page, ["per_page"] = per,
                ["paging"] = new JsonObject { ["next"] = page < last ? Link(page.Value + 1) : null, ["previous"] = page > 1 ? Link(page.Value - 1) : null, ["first"] = Link(1), ["last"] = Link(last) },
                ["data"] = new JsonArray(list.Skip((page.Value - 1) * per.Value).Take(per.Value).ToArray())
            });
        }
    }
}
