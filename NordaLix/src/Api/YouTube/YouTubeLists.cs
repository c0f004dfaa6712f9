/*
 * Reads YouTube lists in two ways: Data API list resources fetched page by page, and a channel's
 * Atom feed parsed in one go. YouTubeList keeps one Query dictionary per instance. The subclass
 * constructors fill it with filters, and LoadList adds maxResults and the page token before
 * handing it to YouTube.Request. GetList then records nextPageToken and turns each row into a
 * child through the subclass's GetItem. LoadDataImplementation must therefore run before
 * GetNextChildrenImplementation has a token to follow. Subscriptions and channel playlists yield
 * further lists rather than videos, so their children page the same way once loaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using NordaLix.Utils;

namespace NordaLix.Api.YouTube
{
    /// <summary>
    /// A Data API list resource read page by page: each answer's nextPageToken asks for the next
    /// page, and a page without one is the last.
    /// </summary>
    public abstract class YouTubeList : Item
    {
        /// <summary>
        /// Token for the next page, written by GetList from the latest answer;
        /// GetNextChildrenImplementation treats null as no more pages.
        /// </summary>
        public string PageToken { get; set; }

        /// <summary>
        /// Data API resource name passed to YouTube.Request; the constructors of the subclasses
        /// pick it, e.g. YouTube.PLAYLISTITEMS for a playlist.
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// Request parameters reused by every page request of this list: constructors add the
        /// filters, LoadList rewrites maxResults and pageToken each time, so any change here
        /// applies to the next request.
        /// </summary>
        public Dictionary<string, string> Query { get; set; } = new Dictionary<string, string>();

        public YouTubeList(string id, string suffix, string resource) : base(id, YouTube.YOUTUBE, suffix)
        {
            Resource = resource;
            // part=snippet is requested for every list because every GetItem below reads fields
            // from the snippet.
            Query["part"] = "snippet";
            IsSingle = false;
        }

        /// <summary>
        /// Turns one element of the answer's items array into a child item; GetList sets its Parent
        /// afterwards, so implementations need not.
        /// </summary>
        public abstract Item GetItem(JObject json);

        /// <summary>
        /// The first load always asks for the first page (no pageToken), keeps the whole answer as
        /// Raw and replaces Children with that page's items.
        /// </summary>
        public override async Task<bool> LoadDataImplementation()
        {
            JObject json = await LoadList(null);
            Raw = json;
            Children = GetList(json);
            return true;
        }

        public override async Task<List<Item>> GetNextChildrenImplementation()
        {
            // Without a token the list is exhausted, and an empty page is returned without making
            // a request.
            return PageToken == null ? new List<Item>() : GetList(await LoadList(PageToken));
        }

        protected async Task<JObject> LoadList(string token)
        {
            // maxResults is set on every call, so a change to YouTube.PerPage takes effect from
            // the next page on.
            Query["maxResults"] = "" + YouTube.PerPage;
            // A token left from earlier paging must not be sent with the first page, so it is
            // removed; later pages overwrite it.
            if (token == null)
                Query.Remove("pageToken");
            else
                Query["pageToken"] = token;
            return await YouTube.Request(Resource, Query);
        }

        public List<Item> GetList(JObject json)
        {
            // The token is recorded before the rows are read, so PageToken always follows the
            // latest answer, even one with no items.
            PageToken = JsonUtils.GetString(json, "nextPageToken");
            List<Item> items = new List<Item>();
            // Each row must be a JSON object; the subclass's GetItem picks the id and snippet out
            // of it.
            foreach (JObject row in JsonUtils.GetArray(json, "items"))
            {
                Item item = GetItem(row);
                item.Parent = this;
                items.Add(item);
            }
            return items;
        }
    }

    /// <summary>
    /// A playlist's videos (playlistItems).
    /// </summary>
    public class YouTubePlaylist : YouTubeList
    {
        public YouTubePlaylist(string id) : base(id, YouTube.PLAYLIST, YouTube.PLAYLISTITEMS)
        {
            // playlistItems are filtered by playlistId, and each row's video id sits under
            // snippet.resourceId rather than under id.
            Query["playlistId"] = id;
        }

        public override Item GetItem(JObject json)
        {
            return new YouTubeVideo((string)json.SelectToken("snippet.resourceId.videoId"), (JObject)json["snippet"]);
        }
    }

    /// <summary>
    /// A channel's videos, newest first (search within the channel).
    /// </summary>
    public class YouTubeChannelVideos : YouTubeList
    {
        public YouTubeChannelVideos(string channel) : base(channel, YouTube.CHANNEL, YouTube.SEARCH)
        {
            // The search is limited to videos of this channel and ordered by date, so the newest
            // come first.
            Query["channelId"] = channel;
            Query["type"] = YouTube.VIDEO;
            Query["order"] = "date";
        }

        public override Item GetItem(JObject json)
        {
            // Search rows carry the video id under id.videoId.
            return new YouTubeVideo((string)json.SelectToken("id.videoId"), (JObject)json["snippet"]);
        }
    }

    /// <summary>
    /// Videos matching the search term.
    /// </summary>
    public class YouTubeSearch : YouTubeList
    {
        /// <summary>
        /// There is no id; the query is driven only by SearchTerm.
        /// </summary>
        public YouTubeSearch() : base(null, YouTube.SEARCH, YouTube.SEARCH)
        {
            IsSearch = true;
            Query["type"] = YouTube.VIDEO;
        }

        public override string SearchTerm
        {
            get { return searchterm; }
            // Setting the term also writes the q parameter, so the next LoadDataImplementation
            // searches for it starting again from the first page.
            set
            {
                searchterm = value;
                Query["q"] = searchterm;
            }
        }

        public override Item GetItem(JObject json)
        {
            return new YouTubeVideo((string)json.SelectToken("id.videoId"), (JObject)json["snippet"]);
        }
    }

    /// <summary>
    /// The channels a channel subscribes to, each opening that channel's videos.
    /// </summary>
    public class YouTubeSubscriptions : YouTubeList
    {
        public YouTubeSubscriptions(string channel) : base(channel, YouTube.SUBSCRIPTIONS, YouTube.SUBSCRIPTIONS)
        {
            Query["channelId"] = channel;
        }

        public override Item GetItem(JObject json)
        {
            // Each subscription row names the subscribed channel under
            // snippet.resourceId.channelId. It becomes a YouTubeChannelVideos list whose title and
            // images come from the subscription's snippet through YouTube.SetSnippet.
            JObject snippet = (JObject)json["snippet"];
            var channel = new YouTubeChannelVideos((string)snippet.SelectToken("resourceId.channelId"));
            YouTube.SetSnippet(channel, snippet);
            return channel;
        }
    }

    /// <summary>
    /// A channel's playlists, each a YouTubePlaylist.
    /// </summary>
    public class YouTubeChannelPlaylists : YouTubeList
    {
        public YouTubeChannelPlaylists(string channel) : base(channel, YouTube.PLAYLISTS, YouTube.PLAYLISTS)
        {
            Query["channelId"] = channel;
        }

        public override Item GetItem(JObject json)
        {
            // A playlists row carries the playlist id directly in id, unlike playlistItems and
            // search rows.
            var playlist = new YouTubePlaylist((string)json["id"]);
            YouTube.SetSnippet(playlist, (JObject)json["snippet"]);
            return playlist;
        }
    }

    /// <summary>
    /// A channel's RSS (Atom) feed of its latest videos: one page, no paging.
    /// </summary>
    public class YouTubeRSSList : Item
    {
        /// <summary>
        /// Channel id appended to YouTube.RSS_URL to form the feed address.
        /// </summary>
        public string Feed { get; set; }

        /// <param name="feed">the channel id, appended to YouTube.RSS_URL</param>
        public YouTubeRSSList(string id, string feed) : base(id, YouTube.YOUTUBE, YouTube.RSS)
        {
            Feed = feed;
            IsSingle = false;
        }

        public override async Task<bool> LoadDataImplementation()
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the feed are not fetched
            // while parsing.
            xml.XmlResolver = null;
            // The whole feed is downloaded as one string; a network or parse failure propagates
            // out of the load.
            xml.LoadXml(await NetUtils.GetString(YouTube.RSS_URL + Feed));
            SetXML(xml);
            return true;
        }

        /// <summary>
        /// Each atom entry becomes a video marked DataLoaded, so it needs no further request.
        /// Description and thumbnail are optional and become null when absent, while a missing
        /// videoId, title or published node throws.
        /// </summary>
        public void SetXML(XmlDocument xml)
        {
            Raw = xml;
            // The XPath queries below use these prefixes, so they must map to the feed's namespace
            // URIs; otherwise no entry matches.
            XmlNamespaceManager manager = new XmlNamespaceManager(xml.NameTable);
            manager.AddNamespace("atom", YouTube.ATOMURL);
            manager.AddNamespace("yt", YouTube.YTURL);
            manager.AddNamespace("media", YouTube.MEDIAURL);
            foreach (XmlNode entry in xml.SelectNodes("atom:feed/atom:entry", manager))
            {
                var video = new YouTubeVideo(entry.SelectSingleNode("yt:videoId", manager).InnerText)
                {
                    Raw = entry,
                    Title = entry.SelectSingleNode("atom:title", manager).InnerText,
                    Body = entry.SelectSingleNode("media:group/media:description", manager)?.InnerText,
                    Icon = entry.SelectSingleNode("media:group/media:thumbnail/@url", manager)?.Value,
                    Created = XmlConvert.ToDateTime(entry.SelectSingleNode("atom:published", manager).InnerText, XmlDateTimeSerializationMode.Local),
                    DataLoaded = true
                };
                // The feed has one thumbnail, which serves as both the list icon and the large
                // image.
                video.Image = video.Icon;
                AddChild(video);
            }
        }
    }
}
