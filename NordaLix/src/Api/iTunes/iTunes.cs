using NordaLix.Utils;

namespace NordaLix.Api.iTunes
{
    /// <summary>
    /// The iTunes Search API's fields, values and JSON keys. ITUNES_URL is a setting so a run can
    /// point it at another server.
    /// </summary>
    public static class iTunes
    {
        public static string ITUNES_URL = "https://itunes.apple.com";
        public static string LOOKUP = "lookup";

        public static string FIELD_ID = "id";
        public static string FIELD_ENTITY = "entity";
        public static string FIELD_LIMIT = "limit";
        public static string FIELD_SORT = "sort";
        public static string VALUE_RECENT = "recent";
        public static string MEDIA_SOFTWARE = "software";
        public static string VALUE_ARTIST = "artist";
        public static string VALUE_COLLECTION = "collection";

        public static string JSON_RESULTCOUNT = "resultCount";
        public static string JSON_RESULTS = "results";
        public static string JSON_KIND = "kind";
        public static string JSON_WRAPPERTYPE = "wrapperType";
        public static string JSON_ARTISTID = "artistId";
        public static string JSON_ARTISTNAME = "artistName";
        public static string JSON_ARTISTLINKURL = "artistLinkUrl";
        public static string JSON_TRACKID = "trackId";
        public static string JSON_TRACKNAME = "trackName";
        public static string JSON_TRACKVIEWURL = "trackViewUrl";
        public static string JSON_DESCRIPTION = "description";
        public static string JSON_ARTWORKURL512 = "artworkUrl512";
        public static string JSON_COLLECTIONTYPE = "collectionType";

        /// <summary>
        /// An app icon's corner radius as a share of its width.
        /// </summary>
        public static float CORNERS = 0.225f;

        /// <summary>
        /// The affiliate token AffiliateLink adds as the "at" parameter; blank adds nothing.
        /// </summary>
        public static string AffiliateToken = "";

        public static string AffiliateLink(string url)
        {
            return StringUtils.Blank(url) || StringUtils.Blank(AffiliateToken) ? url : NetUtils.AddParam(url, "at", AffiliateToken);
        }
    }

    /// <summary>
    /// A lookup (such as an artist's id with entity software): the first result is the item itself,
    /// the other results are its children.
    /// </summary>
    public class iTunesLookup : iTunesItem
    {
        public iTunesLookup(string id, string field, string media) : base(id, iTunes.LOOKUP)
        {
            FirstIsItem = true;
            IsSingle = false;
            SetField(field, id);
            SetField(iTunes.FIELD_ENTITY, media);
        }
    }
}
