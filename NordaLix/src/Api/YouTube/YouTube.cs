using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaLix.Utils;
using YoutubeExplode;
using YoutubeExplode.Exceptions;
using YoutubeExplode.Videos.Streams;

namespace NordaLix.Api.YouTube
{
    /// <summary>
    /// YouTube settings and the Data API v3 request. API_URL and RSS_URL are settings so a run can
    /// point them at another server.
    /// </summary>
    public static class YouTube
    {
        public static string YOUTUBE = "youtube";
        public static string VIDEO = "video";
        public static string VIDEOS = "videos";
        public static string PLAYLIST = "playlist";
        public static string PLAYLISTS = "playlists";
        public static string PLAYLISTITEMS = "playlistItems";
        public static string CHANNEL = "channel";
        public static string SUBSCRIPTIONS = "subscriptions";
        public static string SEARCH = "search";
        public static string RSS = "rss";

        public static string API_URL = "https://www.googleapis.com/youtube/v3/";
        public static string RSS_URL = "https://www.youtube.com/feeds/videos.xml?channel_id=";
        /// <summary>The HttpClient a video's streams are found with; a host can hand in its own.</summary>
        public static HttpClient Http = new HttpClient();
        public static string EMBED = "https://www.youtube.com/embed/";
        public static string WATCH = "https://www.youtube.com/watch?v=";

        public static string ATOMURL = "http://www.w3.org/2005/Atom";
        public static string YTURL = "http://www.youtube.com/xml/schemas/2015";
        public static string MEDIAURL = "http://search.yahoo.com/mrss/";

        /// <summary>
        /// maxResults of each page; the API allows 1 to 50.
        /// </summary>
        public static int PerPage = 20;

        public static string Key { get; set; }

        public static void Init(string key)
        {
            Key = key;
        }

        /// <summary>
        /// The video id of a watch?v=, youtu.be/ or embed/ link. Anything else is taken to be an id
        /// already and comes back as given.
        /// </summary>
        public static string GetId(string url)
        {
            Match match = Regex.Match(url, @"(?:[?&]v=|youtu\.be/|/embed/)([\w-]+)");
            return match.Success ? match.Groups[1].Value : url;
        }

        public static string GetVideoEmbed(string id)
        {
            return EMBED + id;
        }

        /// <summary>
        /// GET of a Data API resource; the key is added only when it is set.
        /// </summary>
        public static async Task<JObject> Request(string resource, Dictionary<string, string> query)
        {
            string url = API_URL + resource + NetUtils.EncodeParams(query);
            if (!StringUtils.Blank(Key))
                url = NetUtils.AddParam(url, "key", Key);
            return (JObject)JsonConvert.DeserializeObject(await NetUtils.GetString(url));
        }

        /// <summary>
        /// The url of a snippet's thumbnail of that size (default, medium, high, ...), else of the
        /// default one.
        /// </summary>
        public static string GetThumbnail(JObject snippet, string size)
        {
            JToken url = snippet.SelectToken("thumbnails." + size + ".url") ?? snippet.SelectToken("thumbnails.default.url");
            return url?.ToString();
        }

        /// <summary>
        /// Title, body (the excerpt too), icon, image and date from a video's, playlist's or channel's snippet.
        /// </summary>
        public static void SetSnippet(Item item, JObject snippet)
        {
            item.Title = JsonUtils.GetString(snippet, "title");
            item.Body = JsonUtils.GetString(snippet, "description");
            item.Excerpt = item.Body;
            item.Icon = GetThumbnail(snippet, "medium");
            item.Image = GetThumbnail(snippet, "high");
            item.Created = (DateTime?)snippet["publishedAt"] ?? default(DateTime);
        }
    }

    /// <summary>
    /// One video: its embed player, and the raw video when NordaLix.RawVideo is on.
    /// </summary>
    public class YouTubeVideo : Item
    {
        public YouTubeVideo(string id) : base(YouTube.GetId(id), YouTube.YOUTUBE, YouTube.VIDEO)
        {
            EmbedUrl = YouTube.GetVideoEmbed(Id);
            Link = YouTube.WATCH + Id;
        }

        /// <summary>
        /// Built from a list's snippet, so it is already loaded.
        /// </summary>
        public YouTubeVideo(string id, JObject snippet) : this(id)
        {
            SetJson(snippet);
            DataLoaded = true;
        }

        public override bool HasRaw { get { return NordaLix.RawVideo; } }

        public void SetJson(JObject snippet)
        {
            Raw = snippet;
            YouTube.SetSnippet(this, snippet);
        }

        public override async Task<bool> LoadDataImplementation()
        {
            JObject json = await YouTube.Request(YouTube.VIDEOS, new Dictionary<string, string> { { "part", "snippet" }, { "id", Id } });
            JArray items = JsonUtils.GetArray(json, "items");
            if (items != null && items.Count > 0)
                SetJson((JObject)items[0]["snippet"]);
            return true;
        }

        /// <summary>
        /// StreamUrl is the video's best muxed (audio and video) stream; a video YouTube won't play has none.
        /// </summary>
        public override async Task<bool> LoadOptional()
        {
            try
            {
                StreamManifest manifest = await new YoutubeClient(YouTube.Http).Videos.Streams.GetManifestAsync(Id);
                StreamUrl = manifest.GetMuxedStreams().GetWithHighestVideoQuality().Url;
            }
            catch (VideoUnplayableException)
            {
            }
            return true;
        }
    }
}
