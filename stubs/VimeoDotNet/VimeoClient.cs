// Stand-in for the VimeoDotNet package (the Vimeo API client). Only the members NordaLix calls:
// each call is a real HTTP GET to BaseUrl (the Vimeo API, https://api.vimeo.com by default) and
// the JSON answer is read into the model classes; ids come from the "uri" fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VimeoDotNet.Enums;
using VimeoDotNet.Models;
using VimeoDotNet.Parameters;

namespace VimeoDotNet
{
    public class VimeoClient
    {
        static readonly HttpClient http = new HttpClient();

        public string AccessToken { get; }
        public string BaseUrl { get; set; } = "https://api.vimeo.com";

        public VimeoClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        /// <summary>GET of an API path (such as "/me/projects") with its query; the answer's JSON as T.</summary>
        public async Task<T> GetAsync<T>(string path, IDictionary<string, string> query)
        {
            string url = BaseUrl.TrimEnd('/') + path + (query == null || query.Count == 0 ? "" :
                "?" + string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value))));
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.TryAddWithoutValidation("Accept", "application/vnd.vimeo.*+json;version=3.4");
            if (!string.IsNullOrEmpty(AccessToken))
                request.Headers.TryAddWithoutValidation("Authorization", "bearer " + AccessToken);
            var response = await http.SendAsync(request);
            // A failing status ends here in the HttpRequestException of EnsureSuccessStatusCode in
            // this stub, whereas the VimeoDotNet client reports API errors with its own
            // VimeoApiException; callers that catch only that exception type will not catch
            // failures from this stub.
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        public static Dictionary<string, string> PageQuery(int? page, int? perPage)
        {
            var query = new Dictionary<string, string>();
            if (page != null) query["page"] = page.ToString();
            if (perPage != null) query["per_page"] = perPage.ToString();
            return query;
        }

        public Task<Paginated<Album>> GetAlbumsAsync(UserId userId, GetAlbumsParameters parameters)
        {
            var query = PageQuery(parameters?.Page, parameters?.PerPage);
            if (parameters?.Sort != null) query["sort"] = parameters.Sort.ToString().ToLowerInvariant();
            if (parameters?.Direction != null) query["direction"] = parameters.Direction.ToString().ToLowerInvariant();
            return GetAsync<Paginated<Album>>(userId.Path + "/albums", query);
        }

        public Task<Paginated<Video>> GetAlbumVideosAsync(UserId userId, long albumId, int? page, int? perPage)
        {
            return GetAsync<Paginated<Video>>(userId.Path + "/albums/" + albumId + "/videos", PageQuery(page, perPage));
        }

        public Task<Video> GetVideoAsync(long clipId)
        {
            return GetAsync<Video>("/videos/" + clipId, null);
        }
    }

    public class UserId
    {
        public static UserId Me { get; } = new UserId(null);

        public long? Id { get; }

        UserId(long? id)
        {
            Id = id;
        }

        public static explicit operator UserId(long id)
        {
            return new UserId(id);
        }

        /// <summary>The API path of the user: "/me" or "/users/{id}".</summary>
        public string Path => Id == null ? "/me" : "/users/" + Id;
    }
}

namespace VimeoDotNet.Models
{
    public class Paginated<T>
    {
        [JsonProperty("paging")] public Paging Paging { get; set; }
        [JsonProperty("data")] public List<T> Data { get; set; }
    }

    public class Paging
    {
        [JsonProperty("next")] public string Next { get; set; }
    }

    /// <summary>Base of the models that carry a "uri" such as "/albums/123"; its last part is the id.</summary>
    public class UriModel
    {
        [JsonProperty("uri")] public string Uri { get; set; }

        protected long? UriId()
        {
            long id;
            return Uri != null && long.TryParse(Uri.Substring(Uri.LastIndexOf('/') + 1), out id) ? id : (long?)null;
        }
    }

    public class Album : UriModel
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("pictures")] public Pictures Pictures { get; set; }

        public long? GetAlbumId() => UriId();
    }

    public class Project : UriModel
    {
        [JsonProperty("name")] public string Name { get; set; }

        public long? GetProjectId() => UriId();
    }

    public class Video : UriModel
    {
        public long? Id => UriId();
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("link")] public string Link { get; set; }
        [JsonProperty("created_time")] public DateTime CreatedTime { get; set; }
        [JsonProperty("pictures")] public Pictures Pictures { get; set; }
        [JsonProperty("files")] public List<File> Files { get; set; }
    }

    public class File
    {
        [JsonProperty("link")] public string Link { get; set; }
    }

    public class Pictures
    {
        [JsonProperty("sizes")] public List<Size> Sizes { get; set; }
    }

    public class Size
    {
        [JsonProperty("width")] public int Width { get; set; }
        [JsonProperty("link")] public string Link { get; set; }
    }
}

namespace VimeoDotNet.Enums
{
    public enum GetAlbumsSortOption
    {
        Alphabetical
    }

    public enum GetAlbumsSortDirectionOption
    {
        Asc
    }
}

namespace VimeoDotNet.Parameters
{
    public class GetAlbumsParameters
    {
        public int? Page { get; set; }
        public int? PerPage { get; set; }
        public GetAlbumsSortOption? Sort { get; set; }
        public GetAlbumsSortDirectionOption? Direction { get; set; }
    }
}
