// Stand-in for the WordPress REST API (wp-json/wp/v2: posts, the WPVS plugin's wpvsvideos and wpvsgenres,
// categories) and the site's own sign-in service wp-json/nordalix/v1/api/ (login, signup, user_exists,
// authenticate), answering from data/wordpress.json and data/accounts.json.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public partial class StubServer
    {
        JsonNode wp, accounts;
        List<JsonObject> users;

        static JsonObject WpError(string code, string message, int status) =>
            new JsonObject { ["code"] = code, ["message"] = message, ["data"] = new JsonObject { ["status"] = status } };

        Task WordPress(HttpContext c, string route)
        {
            if (route == "nordalix/v1/api") return SiteApi(c);
            string name = route.StartsWith("wp/v2/") ? route.Substring(6) : "";
            if (wp["taxonomies"][name] != null) return Terms(c, name, S(wp["taxonomies"], name));
            if (wp["types"][name] != null) return Posts(c, name, S(wp["types"], name));
            return Json(c, 404, WpError("rest_no_route", "No route was found matching the URL and request method.", 404));
        }

        // per_page/page as the REST API reads them; null when one is not a positive integer.
        static (int per, int page)? Paging(HttpContext c)
        {
            // Any positive per_page is taken here, whereas the WordPress REST API refuses one
            // above 100 with rest_invalid_param.
            int? per = Int(Q(c, "per_page"), 10), page = Int(Q(c, "page"), 1);
            return per > 0 && page > 0 ? (per.Value, page.Value) : null;
        }

        /// <summary>
        /// No X-WP-Total or X-WP-TotalPages header is set, unlike WordPress, which sends both with
        /// every collection.
        /// </summary>
        static Task PagedJson(HttpContext c, List<JsonNode> all, int per, int page) =>
            Json(c, 200, new JsonArray(all.Skip((page - 1) * per).Take(per).ToArray()));

        IEnumerable<JsonNode> AllPosts => wp["posts"].AsArray();

        long Count(string taxonomy, long id) => AllPosts.Count(x => x[taxonomy] is JsonArray a && a.Any(v => (long)v == id));

        Task Posts(HttpContext c, string route, string type)
        {
            var paging = Paging(c);
            if (paging == null) return Json(c, 400, WpError("rest_invalid_param", "Invalid parameter(s): page, per_page", 400));
            string subtype = Q(c, "subtype"), search = Q(c, "search");
            var list = AllPosts.Where(x => route == "posts" && subtype != "" ? subtype.Equals("any", StringComparison.OrdinalIgnoreCase) || S(x, "type") == subtype : S(x, "type") == type);
            foreach (var tax in wp["taxonomies"].AsObject().Select(t => t.Key).Where(t => Q(c, t) != ""))
            {
                var ids = Q(c, tax).Split(',').Select(v => long.TryParse(v, out long id) ? id : -1).ToList();
                if (ids.Contains(-1)) return Json(c, 400, WpError("rest_invalid_param", "Invalid parameter(s): " + tax, 400));
                list = list.Where(x => x[tax] is JsonArray a && a.Any(v => ids.Contains((long)v)));
            }
            // The orderby and order parameters are not read, whereas WordPress sorts posts by
            // date, newest first, only when they are absent.
            var all = list.Where(x => Matches(search, S(x, "title"), S(x, "excerpt"), S(x, "content")))
                .OrderByDescending(x => S(x, "date")).Select(Post).ToList();
            var (per, page) = paging.Value;
            if (page > (all.Count + per - 1) / per && all.Count > 0)
                return Json(c, 400, WpError("rest_post_invalid_page_number", "The page number requested is larger than the number of pages available.", 400));
            return PagedJson(c, all, per, page);
        }

        static JsonObject Images(string key) => new JsonObject
        {
            ["thumbnail"] = $"~/img/wp/{key}-150x150.png", ["medium"] = $"~/img/wp/{key}-300x169.png",
            ["medium_large"] = $"~/img/wp/{key}-768x432.png", ["large"] = $"~/img/wp/{key}-1024x576.png"
        };

        static JsonObject Rendered(string html) => new JsonObject { ["rendered"] = html };

        JsonNode Post(JsonNode x)
        {
            string slug = Slug(S(x, "title")), date = S(x, "date");
            // The author is 1 for every post, where WordPress gives each post's own author, and
            // slug, status and modified are left out.
            var o = new JsonObject
            {
                ["id"] = L(x, "id"), ["date"] = date,
                ["type"] = S(x, "type"), ["link"] = "~/" + slug + "/", ["title"] = new JsonObject { ["rendered"] = S(x, "title") },
                ["content"] = Rendered(S(x, "content")), ["excerpt"] = Rendered("<p>" + S(x, "excerpt") + "</p>\n"),
                ["author"] = 1, ["meta"] = Clone(x["meta"]) ?? new JsonObject(),
                ["featured_image_urls"] = Images(slug),
            };
            var details = new JsonObject();
            foreach (var (route, tax) in wp["taxonomies"].AsObject())
                if (x[route] is JsonArray ids)
                {
                    o[route] = Clone(ids);
                    details[route] = new JsonArray(ids.Select(id => TermDetail(route, FindTerm(tax.ToString(), (long)id))).ToArray());
                }
            o["terms_details"] = details;
            if (S(x, "type") == S(wp["types"], "wpvsvideos"))
            {
                o["youtube"] = new JsonObject { ["url"] = S(x, "youtube") };
                o["vimeo"] = new JsonObject { ["id"] = S(x, "vimeo") };
            }
            return o;
        }

        JsonNode FindTerm(string tax, long id) => wp["terms"][tax].AsArray().First(t => L(t, "id") == id);

        JsonNode TermDetail(string route, JsonNode t) => new JsonObject
        {
            ["term_id"] = L(t, "id"), ["name"] = S(t, "name"), ["description"] = S(t, "description"), ["parent"] = L(t, "parent"), ["count"] = Count(route, L(t, "id"))
        };

        // Terms come by name; a page past the end is an empty list, as WordPress answers for terms.
        Task Terms(HttpContext c, string route, string tax)
        {
            var paging = Paging(c);
            if (paging == null) return Json(c, 400, WpError("rest_invalid_param", "Invalid parameter(s): page, per_page", 400));
            string parent = Q(c, "parent"), search = Q(c, "search");
            // The orderby, order and hide_empty parameters are not read, whereas WordPress orders
            // terms by name only by default.
            var all = wp["terms"][tax].AsArray()
                .Where(t => (parent == "" || S(t, "parent") == parent) && Matches(search, S(t, "name")))
                .OrderBy(t => S(t, "name"), StringComparer.OrdinalIgnoreCase)
                .Select(t => (JsonNode)new JsonObject
                {
                    ["id"] = L(t, "id"), ["count"] = Count(route, L(t, "id")), ["description"] = S(t, "description"),
                    ["link"] = "~/" + (tax == "category" ? "category" : tax) + "/" + Slug(S(t, "name")) + "/", ["name"] = S(t, "name"),
                    ["parent"] = L(t, "parent"), ["meta"] = new JsonArray(),
                    ["featured_image_urls"] = Images(tax + "-" + L(t, "id")),
                }).ToList();
            return PagedJson(c, all, paging.Value.per, paging.Value.page);
        }

        // nordalix/v1/api: POST form with method and apikey. Errors are non-200 JSON with code and message.
        async Task SiteApi(HttpContext c)
        {
            var f = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).ToDictionary(k => k.Key, k => k.Value.ToString()) : new Dictionary<string, string>();
            string F(string k) => f.TryGetValue(k, out var v) ? v : "";
            string login = F("user_login").Trim(), password = F("user_password");
            if (F("apikey") != S(accounts, "apikey"))
            {
                await Json(c, 401, WpError("invalid_apikey", "The API key is not valid for this site.", 401));
                return;
            }
            JsonObject user;
            lock (users) user = users.FirstOrDefault(u => string.Equals(S(u, "user_login"), login, StringComparison.OrdinalIgnoreCase));
            switch (F("method"))
            {
                case "user_exists":
                    await Send(c, 200, user != null ? "true" : "false", "application/json; charset=UTF-8");
                    return;
                case "login":
                    if (login == "" || password == "") await Json(c, 400, WpError(login == "" ? "empty_username" : "empty_password", "Please enter your " + (login == "" ? "username." : "password."), 400));
                    else if (user == null) await Json(c, 403, WpError("invalid_username", "There is no account for " + login + ".", 403));
                    else if (!CryptographicOperations.FixedTimeEquals(Hash(password, S(user, "salt")), Convert.FromHexString(S(user, "hash"))))
                        await Json(c, 403, WpError("incorrect_password", "The password you entered for " + login + " is incorrect.", 403));
                    else await Json(c, 200, UserJson(user));
                    return;
                case "signup":
                    if (login == "" || password == "") { await Json(c, 400, WpError(login == "" ? "empty_username" : "empty_password", "Please enter your " + (login == "" ? "username." : "password."), 400)); return; }
                    lock (users)
                    {
                        user = users.FirstOrDefault(u => string.Equals(S(u, "user_login"), login, StringComparison.OrdinalIgnoreCase)) == null ? new JsonObject() : null;
                        if (user != null)
                        {
                            string salt = Hex(RandomNumberGenerator.GetBytes(16));
                            user["id"] = users.Max(u => L(u, "id")) + 1; user["user_login"] = login; user["display_name"] = login.Split('@')[0];
                            user["salt"] = salt; user["hash"] = Hex(Hash(password, salt));
                            users.Add(user);
                        }
                    }
                    await (user == null ? Json(c, 400, WpError("existing_user_login", "The username " + login + " is already taken.", 400)) : Json(c, 200, UserJson(user)));
                    return;
                case "authenticate":
                    string cookie = F("cookie");
                    int bar = cookie.LastIndexOf('|');
                    lock (users) user = bar < 0 ? null : users.FirstOrDefault(u => S(u, "user_login") == cookie.Substring(0, bar));
                    if (user != null && CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(Cookie(user)), Encoding.UTF8.GetBytes(cookie))) await Json(c, 200, UserJson(user));
                    else await Json(c, 403, WpError("invalid_cookie", "Your session is not valid. Please log in again.", 403));
                    return;
                default:
                    await Json(c, 400, WpError("invalid_method", "Unknown method " + F("method") + ".", 400));
                    return;
            }
        }

        static byte[] Hash(string password, string salt) => Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(salt), 10000, HashAlgorithmName.SHA256, 32);

        // The session cookie is the login signed with the site's secret, so it holds across restarts for stored accounts.
        string Cookie(JsonNode u) => S(u, "user_login") + "|" + Hex(HMACSHA256.HashData(Encoding.UTF8.GetBytes(S(accounts, "secret")), Encoding.UTF8.GetBytes(S(u, "user_login") + "|" + L(u, "id"))));

        JsonObject UserJson(JsonNode u) => new JsonObject
        {
            ["id"] = L(u, "id"), ["user_login"] = S(u, "user_login"), ["user_email"] = S(u, "user_login").Contains('@') ? S(u, "user_login") : "",
            ["display_name"] = S(u, "display_name"), ["cookie"] = Cookie(u)
        };
    }
}
