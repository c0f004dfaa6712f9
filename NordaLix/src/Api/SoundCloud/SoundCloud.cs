/*
 * Builds SoundCloud player embed URLs and per-user RSS feed URLs, and turns a user's RSS feed into
 * an item tree. SoundCloudRSSChannel gets the feed either from a given location in its constructor
 * or over the network in LoadDataImplementation. Both paths end in SetXML, which reads the channel
 * fields and adds one SoundCloudRSSTrack per item element. Each track reads its fields through the
 * namespace manager that the channel built, and its EmbedUrl wraps the track link in the player
 * URL.
 */
using System;
using NordaLix.Utils;
using System.Xml;
using System.Net;
using System.Threading.Tasks;
using System.Xml.XPath;

namespace NordaLix.Api.SoundCloud
{
    public static class SoundCloud
    {
        public static string SOUNDCLOUD = "soundcloud";

        public static string CHANNEL = "channel";

        public static string TRACK = "track";

        public static string PLAYLIST = "playlist";

        public static string GetEmbedId(string id)
        {
            return GetEmbedUrl("https://api.soundcloud.com/tracks/" + id);
        }

        /// <summary>
        /// Ends in "url=" because GetEmbedUrl appends the encoded target address directly after it.
        /// </summary>
        public static string EMBED =  "https://w.soundcloud.com/player/?visual=true&show_teaser=false&hide_related=true&show_user=false&show_reposts=false&url="; 

        public static string GetEmbedUrl(string url)
        {
            return EMBED + NetUtils.EncodeParam(url);
        }

        public static string RSSPREFIX = "https://feeds.soundcloud.com/users/soundcloud:users:";

        public static string RSSSUFFIX = "/sounds.rss";

        public static string ITUNES = "itunes";

        public static string ITUNESURL = "http://www.itunes.com/dtds/podcast-1.0.dtd";

        public static string ATOM = "atom";

        public static string ATOMURL = "http://www.w3.org/2005/Atom";

        /// <summary>
        /// Example: id "42" gives RSSPREFIX + "42" + "/sounds.rss".
        /// </summary>
        public static string ChannelRSS(string id)
        {
            return RSSPREFIX + id + RSSSUFFIX;

        }

    }

    public class SoundCloudRSSChannel : Item
    {

        /// <summary>
        /// Parses the feed at the given location synchronously, with external resolution turned off
        /// and any DTD ignored, before reading it through SetXML.
        /// </summary>
        public SoundCloudRSSChannel(string id, string rss) : this(id)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(rss, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                xml.Load(reader);
            }
            SetXML(xml);
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="id">
        /// the channel id</param>
        public SoundCloudRSSChannel(string id) : base(id, SoundCloud.SOUNDCLOUD, SoundCloud.CHANNEL)
        {
            // Marks the channel as a list of tracks rather than a single playable item.
            IsSingle = false;
        }

        public void SetXML(XmlDocument xml)
        {
            Raw = xml;
            XmlNamespaceManager manager = new XmlNamespaceManager(xml.NameTable);
            // The prefixes are bound to whatever namespaces the feed's root element declares for
            // "atom" and "itunes", so the tracks' itunes: lookups follow the feed's own
            // declarations.
            manager.AddNamespace(SoundCloud.ATOM, xml.DocumentElement.GetNamespaceOfPrefix(SoundCloud.ATOM));
            manager.AddNamespace(SoundCloud.ITUNES, xml.DocumentElement.GetNamespaceOfPrefix(SoundCloud.ITUNES));
            // Each of these lookups expects its element to exist; a missing title, image/url,
            // description or link makes the InnerText access throw.
            XmlNode channel = xml.SelectSingleNode("rss/channel");
            Title = channel.SelectSingleNode("title").InnerText;
            Image = channel.SelectSingleNode("image/url").InnerText;
            Body = channel.SelectSingleNode("description").InnerText;
            Link = channel.SelectSingleNode("link").InnerText;
            // One track is added per item element, in document order.
            XmlNodeList items = channel.SelectNodes("item");
            foreach (XmlNode item in items)
            {
                AddChild(new SoundCloudRSSTrack(item, manager));
            }
        }

        public override async Task<bool> LoadDataImplementation()
        {
            // The feed address is built from the item's id, then parsed and read the same way as
            // in the file-based constructor.
            string rss = SoundCloud.ChannelRSS(id);
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            WebRequest request = WebRequest.Create (rss);

            WebResponse response = await request.GetResponseAsync ();

            System.IO.Stream stream = response.GetResponseStream ();

            xml.Load(stream);

            SetXML(xml);
            return true;
        }
    }


    public class SoundCloudRSSTrack : StaticItem
    {
        public SoundCloudRSSTrack(XmlNode xml, XmlNamespaceManager manager)
        {
            SetXML(xml, manager);
        }

        public void SetXML(XmlNode xml, XmlNamespaceManager manager)
        {
            Raw = xml;
            Title = xml.SelectSingleNode("title").InnerText;
            Link = xml.SelectSingleNode("link").InnerText;
            Body = xml.SelectSingleNode("itunes:summary", manager).InnerText;
            // The track image comes from the href attribute of itunes:image and is also used as
            // the icon.
            Image = xml.SelectSingleNode("itunes:image", manager).Attributes.GetNamedItem("href").Value;
            Icon = Image;
        }

        /// <summary>
        /// Embeds the track page link in the SoundCloud player.
        /// </summary>
        public override string EmbedUrl
        {
            get
            {
                return SoundCloud.GetEmbedUrl(Link);
            }
        }
    }
}
