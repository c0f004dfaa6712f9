/*
 * Talks to a WordPress site's REST API and turns post JSON into items. Wordpress holds the site
 * URL and API key and derives the endpoint roots from them. Request sends GET, DELETE,
 * form-encoded POST or PUT requests and turns non-OK replies into exceptions, except the
 * invalid-page error, which comes back as null. Api adds the method name and key to the form
 * fields and posts them to the plugin endpoint through Request. WordpressPost fills its fields
 * from one post object and keeps that object as Raw for later lookups of categories, type, HTML
 * and meta, while WordpressPosts maps a JSON array into posts parented to the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaLix.UI.Theme;
using NordaLix.UI;
using NordaLix.Utils;
using Xamarin.Forms;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using NordaLix.Api.Vimeo;

namespace NordaLix.Api.Wordpress
{
    /// <summary>
    /// A WordPress site. Url is the site root without a trailing slash. For Url "site", Json is
    /// "site/wp-json/", Wpv2 is "site/wp-json/wp/v2/" and ApiUrl is "site/wp-json/nordalix/v1/api/".
    /// </summary>
    public class Wordpress : Item
    {

        /// <summary>
        /// These strings serve as JSON property names, form field names and item type tags, so
        /// their values have to match what the server sends and expects.
        /// </summary>
        public static string WORDPRESS = "wordpress";

        public static string POST = "post";

        public static string POSTS = "posts";

        public static string CATEGORY = "category";

        public static string PERPAGE = "per_page";

        public static string PAGE = "page";

        public static string MESSAGE = "message";

        public static string CODE = "code";

        public static string SITE = "site";

        public static string ID = "id";

        public static string LINK = "link";

        public static string TITLE = "title";

        public static string TYPE = "type";

        public static string DATE = "date";

        public static string AUTHOR = "author";

        public static string CONTENT = "content";

        public static string EXCERPT = "excerpt";

        public static string USER_LOGIN = "user_login";

        public static string USER_EMAIL = "user_email";

        public static string USER_PASSWORD = "user_password";

        public static string DISPLAY_NAME = "display_name";

        public static string APIKEY = "apikey";

        public static string COOKIE = "cookie";

        public static string META = "meta";

        public static string METHOD = "method";

        public static string PARENT = "parent";

        public static string COUNT = "count";

        public static string SEARCH = "search";

        public static string RENDERED = "rendered";

        public static string CATEGORIES = "categories";

        public static string TERMID = "term_id";

        public static string NAME = "name";

        public static string DESCRIPTION = "description";

        /// <summary>
        /// Key of the post's featured image URL map.
        /// </summary>
        public static string IMAGES = "featured_image_urls";

        public static string THUMBNAIL = "thumbnail";

        public static string TERMDETAILS = "terms_details";

        public static string MEDIUM = "medium";

        public static string MEDIUM_LARGE = "medium_large";

        public static string LARGE = "large";

        public static string FEATURED = "featured";

        public static string ANY = "ANY";
        public static string SUBTYPE = "subtype";
        public static string POSTTHUMBNAIL = "post-thumbnail";

        public static List<string> IMAGE_SIZES = new List<string> { LARGE, MEDIUM_LARGE, MEDIUM, THUMBNAIL, FEATURED };
        public static string TOP = "0";
        public string ApiKey { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Page size for post listings, 20 unless changed.
        /// </summary>
        public int PerPage { get; set; } = 20;

        /// <summary>
        /// A site built this way carries an empty API key.
        /// </summary>
        public Wordpress(string url) : this(url, "")
        {
        }

        /// <summary>
        /// The site URL doubles as the item id.
        /// </summary>
        public Wordpress(string url, string apikey) : base(url, WORDPRESS, SITE)
        {
            Url = url;
            ApiKey = apikey;
        }

        public string Json { get { return Url + WPJSON; } }

        public static string WPJSON = "/wp-json/";

        public string Wpv2 { get { return Json + "wp/v2/"; } }

        /// <summary>
        /// The WordPress error code for a page past the end; Request returns null for it instead of
        /// throwing, which lets paging stop cleanly.
        /// </summary>
        public static string INVALIDPAGE = "rest_post_invalid_page_number";
        public string ApiUrl { get { return Json + "nordalix/v1/api/"; } }
        public static int MAX = 50;



        public Item GetPosts()
        {
            return null;
        }

        public Item GetCategories()
        {
            return null;
        }

        public Item GetMenus()
        {
            return null;
        }

        public Item GetMainMenu()
        {
            return null;
        }

        /// <summary>
        /// Api calls default to POST.
        /// </summary>
        public static async Task<string> Api(Wordpress site, string call)
        {
            return await Api(site, call, null, NetUtils.METHOD_POST);
        }

        public static async Task<string> Api(Wordpress site, string call, Dictionary<string, string> fields)
        {
            return await Api(site, call,fields, NetUtils.METHOD_POST);
        }
        public static async Task<string> Api(Wordpress site, string call, Dictionary<string, string> fields, string method)
        {
            // The method name and key are added to the caller's own dictionary, which therefore
            // changes; a dictionary that already holds "method" or "apikey" makes Add throw.
            // Example: Api(site, "login", {user_login: "a"}) posts user_login, method=login and
            // apikey to site/wp-json/nordalix/v1/api/.
            fields = fields == null ? new Dictionary<string, string>() : fields;
            fields.Add(METHOD, call);
            fields.Add(APIKEY, site.ApiKey);
            return await Request(site.ApiUrl, fields, method);
        }

        /// <summary>
        /// A plain GET with no form body.
        /// </summary>
        public static async Task<string> Request(string url)
        {
            return await Request(url, null, NetUtils.METHOD_GET);
        }

        public static async Task<string> Request(string url, Dictionary<string, string> fields)
        {
            return await Request(url, fields, NetUtils.METHOD_POST);
        }

        /// <summary>
        /// GET and DELETE ignore fields; POST and PUT send them form-encoded, with null treated as
        /// no fields. Any other method string throws before anything is sent.
        /// </summary>
        public static async Task<string> Request(string url, Dictionary<string, string> fields, string method)
        {
            HttpClient client = new HttpClient();
            HttpResponseMessage response;
            if (NetUtils.METHOD_GET == method)
            {
                response = await client.GetAsync(url);
            }
            else if (NetUtils.METHOD_DELETE == method)
            {
                response = await client.DeleteAsync(url);
            }
            else 
            {
                fields = fields == null ? new Dictionary<string, string>() : fields;
                FormUrlEncodedContent content = new FormUrlEncodedContent(fields);
                if (NetUtils.METHOD_POST == method)
                {
                    response = await client.PostAsync(url, content);
                }
                else if (NetUtils.METHOD_PUT == method)
                {
                    response = await client.PutAsync(url, content);
                }
                else
                {
                    throw new Exception("Invalid Http Method");
                }
            }

    
            // Only status 200 counts as success; any other status, including other 2xx codes,
            // falls through to error parsing.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return await response.Content.ReadAsStringAsync();
            }

            string errorContent = await response.Content.ReadAsStringAsync();
           
            // A non-OK reply with an empty body is reported by its status code alone.
            if (StringUtils.Blank(errorContent))
            {
                throw new Exception("Invalid Wordpress Response: " + response.StatusCode);
            }
            // A non-OK body is expected to be a WordPress error object carrying code and message.
            JObject wpError = (JObject)JsonConvert.DeserializeObject(errorContent);
            if (wpError == null)
            {
                throw new Exception("Invalid Wordpress Response: " + response.StatusCode);
            }

            string code = JsonUtils.GetString(wpError, CODE);
            // Example: asking for page 5 of a 3-page list returns this code, so the caller gets
            // null rather than an exception.
            if (code == INVALIDPAGE)
            {
                return null;
            }
            // Anything else throw exception
            string message = JsonUtils.GetString(wpError, MESSAGE);
            throw new Exception(message);
        }
    }

    /// <summary>
    /// One WordPress post or other post type, built from an id or from a post JSON object.
    /// </summary>
    public class WordpressPost : WordpressItem
    {
        public WordpressPost(Wordpress site, string postid) : this(site, postid, Wordpress.POST)
        {

        }

        public WordpressPost(Wordpress site, string postid, string posttype) : base(site, postid, posttype)
        {

        }

        /// <summary>
        /// Id and type start as null and are filled from the JSON by SetJson.
        /// </summary>
        public WordpressPost(Wordpress site, JObject data) : base(site, null, null)
        {
            SetJson(data);
        }

        public virtual void SetJson(JObject data)
        {
            Raw = data;
            // Example: "id": 42 gives Id "42".
            Id = JsonUtils.GetLong(data, Wordpress.ID) + "";
            Owner = new OwnerItem(JsonUtils.GetLong(data, Wordpress.AUTHOR) + "");
            // The icon uses the medium_large size and the full image uses the large size.
            Icon = GetImage(data, Wordpress.MEDIUM_LARGE);
            Image = GetImage(data, Wordpress.LARGE);
            Title = GetRendered(data, Wordpress.TITLE);
            Excerpt = GetRendered(data, Wordpress.EXCERPT);
            Body = GetRendered(data, Wordpress.CONTENT);
            Link = JsonUtils.GetString(data, Wordpress.LINK);
            // A missing or null date leaves Created at DateTime.MinValue.
            Created = data.Value<DateTime?>(Wordpress.DATE) ?? default(DateTime);
            // Suffix holds the post type, e.g. "post" or "page".
            Suffix = JsonUtils.GetString(data, Wordpress.TYPE);
            SetParent(data);
        }

        /// <summary>
        /// Example: a first terms_details category with term_id 7 and name "News" gives a parent
        /// WordpressPosts with id "7", title "News" and query categories=7. Only the first category
        /// is used; posts without categories keep their current parent.
        /// </summary>
        public virtual void SetParent(JObject data)
        {
            JObject details = JsonUtils.GetObject(data, Wordpress.TERMDETAILS);
            if (details != null)
            {
                JArray categories = JsonUtils.GetArray(details, Wordpress.CATEGORIES);
                if (categories != null && categories.Count > 0)
                {
                    JObject category = (JObject)categories[0];
                    string termid = JsonUtils.GetString(category, Wordpress.TERMID);
                    Parent = new WordpressPosts(Site, termid) { Title = JsonUtils.GetString(category, Wordpress.NAME), Query = new Dictionary<string, object>() { { Wordpress.CATEGORIES, termid } } };
                }
            }
        }

        /// <summary>
        /// Reads post[prop].rendered and passes it through HtmlUtils.DecodeHtml, so Title, Excerpt
        /// and Body hold decoded text.
        /// </summary>
        public string GetRendered(JObject post, string prop)
        {
            return HtmlUtils.DecodeHtml(JsonUtils.GetString(JsonUtils.GetObject(post, prop), Wordpress.RENDERED));
        }

        /// <summary>
        /// Reads the top-level categories id array of Raw, not terms_details; each entry must be an
        /// integer JSON value, which Json.NET stores as long, as the unboxing cast needs.
        /// </summary>
        public List<long> GetCategories()
        {
            List<long> categories = new List<long>();
            JObject json = this.GetJSON();
            if (json != null)
            {
                JArray jsoncategories = JsonUtils.GetArray(json, Wordpress.CATEGORIES);
                if (jsoncategories != null)
                {
                    foreach (JValue c in jsoncategories)
                    {
                        categories.Add((long)c.Value);
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Rebuilds the category list from Raw on every call.
        /// </summary>
        public bool IsCategory(long cat)
        {
            return GetCategories().Contains(cat);
        }

        public string PostType
        {
            get
            {
                JObject json = this.GetJSON();
                return json == null ? "" : JsonUtils.GetString(json, Wordpress.TYPE);
            }
        }

        /// <summary>
        /// Unlike Body, this returns the rendered content without HTML decoding.
        /// </summary>
        public override string Html
        {
            get
            {
                JObject jraw = (JObject)this.Raw;
                return JsonUtils.GetString(JsonUtils.GetObject(jraw, Wordpress.CONTENT), Wordpress.RENDERED);
            }
        }

        public JObject GetJSON()
        {
            return (JObject)this.Raw;
        }

        /// <summary>
        /// Built once from the post's meta object and then cached; it stays cached even if SetJson
        /// later replaces Raw, and the setter replaces the cache outright.
        /// </summary>
        public override HashMap<string, object> Meta
        {
            get
            {
                if (this.meta == null)
                {
                    JObject json = this.GetJSON();
                    if (json != null)
                    {
                        this.meta = JsonUtils.ToDictionary(JsonUtils.GetObject(json, Wordpress.META));
                    }
                    else
                    {
                        this.meta = new HashMap<string, object>();
                    }
                }
                return this.meta;
            }
            set
            {
                this.meta = value;
            }
        }

        public override void Clear()
        {
        }

    }

    /// <summary>
    /// List of posts; the id is the list's own id, such as a category term id set by SetParent.
    /// </summary>
    public class WordpressPosts : WordpressItemList
    {

        public WordpressPosts(Wordpress site, string id) : base(site, id, Wordpress.POSTS)
        {

        }

        /// <summary>
        /// Each array element must be a JSON object; a null array gives an empty list.
        /// </summary>
        public override List<Item> GetList(JArray list)
        {
            List<Item> posts = new List<Item>();
            if (list != null)
            {
                foreach (JObject j in list)
                {
                    WordpressPost post = new WordpressPost(Site, j);
                    // Replaces the category parent that SetJson set, so posts reached through a
                    // list point back to that list.
                    post.Parent = this;
                    posts.Add(post);
                }
            }
            return posts;
        }

    }

}
