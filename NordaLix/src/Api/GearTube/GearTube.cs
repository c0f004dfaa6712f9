/*
 * Sets up a YouTube channel app from its settable properties, so every property must be set before
 * Init is called. Init picks a dark or light theme, overrides bar, background and title colors and
 * the font only where they were set, and hands the design to NordaLix. It then initializes the
 * YouTube API and builds a menu from a featured playlist, a latest feed, channel subscriptions,
 * channel playlists, any extras, an optional search and a closing publisher item. The menu is
 * shown either as a drawer or as a start page. FeaturedCellRenderer claims the first video of the
 * featured playlist, and GearTubeItem wraps either a channel's videos or a playlist as one entry.
 */
using System.Collections.Generic;
using NordaLix.Api.YouTube;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using Xamarin.Forms;
using System.Reflection;
using Newtonsoft.Json;


namespace NordaLix.Api.GearTube
{
    public class GearTube
    {

        public string Title { get; set; }
        public string Channel { get; set; }
        public string Banner { get; set; }
        public string Featured { get; set; }
        public string Latest { get; set; }
        public string Domain { get; set; }
        public bool Blog { get; set; }
        public string Analytics { get; set; }
        public string Font { get; set; }
        public bool Dark { get; set; }
        public string ApiKey { get; set; }

        public string YouTubeKey { get; set; }

        public MasterItem Menu { get; set; }

        public string FeaturedName { get; set; } = "Featured";

        public string LatestName { get; set; } = "Latest";

        public string PlaylistsName { get; set; } = "Playlists";

        public string ChannelsName { get; set; } = "Channels";

        /// <summary>
        /// Holds the default Color unless assigned elsewhere; Init treats any color property still
        /// equal to it as unset and keeps the theme's own color.
        /// </summary>
        public static Color BLANK;

        public Color BarColor { get; set; } = BLANK;

        public Color BackgroundColor { get; set; } = BLANK;

        public Color TitleColor { get; set; } = BLANK;

        /// <summary>
        /// Copied to the design's TitleCase during Init.
        /// </summary>
        public int Case { get; set; } = Design.DEFAULT;
        /// <summary>
        /// Added to the menu in list order, after the channel playlists and before the search item.
        /// </summary>
        public List<Item> Extras { get; set; } = new List<Item>();
        /// <summary>
        /// True shows the menu through NordaLix.Drawer, false through NordaLix.Start.
        /// </summary>
        public bool Drawer = true;
        /// <summary>
        /// When false, Init adds no search entry to the menu.
        /// </summary>
        public bool Search = true;

        public GearTube()
        {
        }
        

        /// <summary>
        /// Every design change is made before NordaLix.Init receives the design. YouTube.Init runs
        /// before any YouTube item is built.
        /// </summary>
        public Page Init(Application app, Assembly assembly)
        {
            Design design;
            if (Dark)
            {
                design = new DarkTheme();
            }
            else
            {
                design = new LightTheme();
            }

            design.TitleLines = 2;
            design.CellTitleLines = 2;
            if (BackgroundColor != BLANK)
            {
                design.NavBackgroundColor = BackgroundColor;
            }
            if (BarColor != BLANK)
            {
                design.BarColor = BarColor;
            }
            if (TitleColor != BLANK)
            {
                design.BarTextColor = TitleColor;
            }
            // One font is applied to the bar, the page titles and the cell titles, and only when
            // Font is not blank.
            if (!StringUtils.Blank(Font))
            {
                design.BarFontFamily = Font;
                design.TitleFontFamily = Font;
                design.CellTitleFontFamily = Font;
            }
            design.TitleCase = Case;

            NordaLix.Init(app, assembly, design);
            YouTube.YouTube.Init(YouTubeKey);
            var featured = new YouTubePlaylist(Featured);
            featured.Title = FeaturedName;
            featured.Icon = "icons8_star.png";
            // The renderer keeps this exact playlist object, and CanRender compares parents by
            // reference, so only videos whose Parent is this instance are matched.
            NordaLix.AddCellRenderer(new FeaturedCellRenderer(featured));
            // Fetches the renderer instance NordaLix has registered for IconCellRenderer, so the
            // aspect set below applies wherever that instance draws.
            IconCellRenderer renderer = (IconCellRenderer)NordaLix.GetCellRenderer(typeof(IconCellRenderer));
            // A widescreen image shape.
            renderer.ImageAspect = 16.0 / 9;
            // Menu order is featured, latest, channels, playlists, the extras, search if enabled,
            // and the "More..." publisher entry last.
            Menu = new MasterItem(Title);
            Menu.Title = Title;
            Menu.AddChild(featured);
            // The latest list takes the Latest property as its feed source, and "Latest" as its
            // first argument.
            var latest = new YouTubeRSSList("Latest", Latest);
            latest.Title = LatestName;
            latest.Icon = "icons8_clock_8.png";
            Menu.AddChild(latest);
            // Subscriptions and playlists are both built from the same Channel id.
            var subscriptions = new YouTubeSubscriptions(Channel);
            subscriptions.Title = ChannelsName;
            subscriptions.Icon = "icons8_tv.png";
            Menu.AddChild(subscriptions);
            var playlists = new YouTubeChannelPlaylists(Channel);
            playlists.Title = PlaylistsName;
            playlists.Icon = "icons8_bulleted_list.png";
            Menu.AddChild(playlists);
            foreach (var extra in Extras)
            {
                Menu.AddChild(extra);
            }
            if (Search)
            {
                var search = new YouTubeSearch();
                search.Title = "Search";
                search.Icon = "icons8_search.png";
                Menu.AddChild(search);
            }

            var publisher = new Api.iTunes.OblaVelPublisher();
            publisher.Title = "More...";
            publisher.Icon = "icons8_more.png";
            Menu.AddChild(publisher);
            if (Drawer)
            {
                return NordaLix.Drawer(Menu).Page;
            }
            else
            {
                return NordaLix.Start(Menu).Page;
            }
        }

        /// <summary>
        /// Cell renderer that claims the lead video of one home playlist and declines every other
        /// item.
        /// </summary>
        public class FeaturedCellRenderer : ThumbnailCellRenderer
        {

            public Item Home { get; set; }

            public FeaturedCellRenderer(Item home) 
            {
                // Cells drawn by this renderer use the description as their summary text.
                Summary = Design.DESCRIPTION;
                Home = home;
            }

            public override long CanRender(Item item, long index)
            {
                // Example: a YouTubeVideo at index 0 whose Parent is Home gets 3; the same video
                // at index 1 gets 0, and a video at index 0 of the latest list gets 0.
                if ((index == 0) && (item is YouTubeVideo) && (item.Parent != null) && (item.Parent == Home))
                {
                    return 3;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// Menu entry whose content is a channel's video list or a playlist, chosen by the channel
    /// flag.
    /// </summary>
    public class GearTubeItem : WrapperItem
    {

        public bool Channel { get; set; } = true;

        public GearTubeItem(string id, string title, string icon, bool channel) 
        {
            Channel = channel;
            // With channel true the id is read as a channel id, otherwise as a playlist id; title
            // and icon go on the wrapped child, not on the wrapper.
            if (channel)
            {
                var child = new YouTubeChannelVideos(id);
                child.Title = title;
                child.Icon = icon;
                ChildItem = child;
            }
            else
            {
                var child = new YouTubePlaylist(id);
                child.Title = title;
                child.Icon = icon;
                ChildItem = child;
            }
        }
    }
}
