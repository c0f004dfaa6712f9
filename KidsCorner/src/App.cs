/*
 * Sets up a Xamarin.Forms app on top of the NordaLix framework, backed by one WordPress site. The
 * constructor creates a shared Wordpress client in the static Site, configures NordaLix (theme,
 * design, cell renderer, site URLs, logo, signup view) and then installs the tab menu built by
 * GetMenu. GetMenu must run after Site is assigned, because every WPVS list and the search take it
 * as their source. OnSleep and OnResume forward app lifecycle changes to NordaLix media playback.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Pritario;
using NordaLix.Api.Wordpress;
using NordaLix.Api.Wordpress.WPVS;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Xamarin;
using Xamarin.Forms;

namespace KidsCorner {
    public class App : Application {

        public static string YOUTUBEKEY = "YOUR_YOUTUBE_API_KEY";
        public static string CHANNEL = "YOUR_YOUTUBE_CHANNEL_ID";
        public static string FEATURED = "YOUR_FEATURED_PLAYLIST_ID";
        public static string BANNER = "YOUR_BANNER_PLAYLIST_ID";
        public static string WEBSITE = "https://kids.pritario.example";
        public static string YOUTUBE = "youtube.com";
        public static string YOUTUBE_COOKIES = "youtube-nocookie.com";
        public static string VIMEO = "vimeo.com";
        public static string LOGIN = "/wp-login.php?action=lostpassword";
        public static List<string> Paths = new List<string>();
        /// <summary>
        /// Static field initializers run in textual order, so WEBSITE and the host names are
        /// already set when this list is built. Reassigning them later does not change the list.
        /// </summary>
        public static List<string> Sites = new List<string>() { WEBSITE, VIMEO, YOUTUBE, YOUTUBE_COOKIES };

        public static string MOVIES = "107";
        public static string TVSHOWS = "90";

        public static string VIMEOKEY = "YOUR_VIMEO_KEY";
        public static string WORDPRESSKEY = "YOUR_WORDPRESS_KEY";

        public static Wordpress Site;

        public App() {
            Console.WriteLine(11);

            // Must be assigned before GetMenu is called at the end of the constructor.
            Site = new Wordpress(WEBSITE, WORDPRESSKEY);
            // Auth is only set on Android; other platforms keep whatever NordaLix.Auth already
            // holds.
            if (PlatformUtilsInterface.IsAndroid()) {
                NordaLix.NordaLix.Auth = new WordpressAuth(Site);
            }

            NordaLix.NordaLix.Init(this, Assembly.GetExecutingAssembly(), new LightTheme {
                BarColor = Color.FromHex("#cc00ff"),
                BarTextColor = Color.White,
                CellBodyLines = 2,
                BodyFont = Font.BoldSystemFontOfSize(Device.GetNamedSize(NamedSize.Medium, typeof(Label))),
            });

            NordaLix.NordaLix.ContrastDesign.NavBackgroundColor = Color.Black;

            NordaLix.NordaLix.Design.CellBody = Design.OWNER;
            NordaLix.NordaLix.Design.PageBody = Design.DESCRIPTION;

            // ParentId is set to MOVIES, the same value passed to the Movies list in GetMenu.
            WPVSCellRenderer renderer = new WPVSCellRenderer {
                ParentId = MOVIES
            };

            // Registers the renderer by type, so it is used for WPVSVideo items.
            NordaLix.NordaLix.AddCellRenderer(typeof(WPVSVideo), renderer);

            SimpleHeaderRenderer.WebViewMode = AdvancedWebView.URL;

            NordaLix.NordaLix.WebsiteUrl = WEBSITE;
            NordaLix.NordaLix.HelpUrl = WEBSITE + "/contact/";
            NordaLix.NordaLix.TermsUrl = WEBSITE + "/pages/terms-of-service/";
            NordaLix.NordaLix.PrivacyUrl = WEBSITE + "/pages/privacy-policy/";
            NordaLix.NordaLix.SignupUrl = WEBSITE + "/signup/";
            // Resolves to "KidsCorner.Images.familycorner_logo.png" on iOS and to
            // "KidsCorner.Images.kidzcorner_logo.png" on every other platform.
            NordaLix.NordaLix.Logo = "KidsCorner.Images." + (PlatformUtilsInterface.IsiOS() ? "familycorner_logo.png" : "kidzcorner_logo.png");
            NordaLix.NordaLix.Signup = new SignupView {
                Body = "Signup for access to Pritario®'s curated list of family friendly movies and tv shows:"
            };
            // Runs last, after the theme, design, renderer and URLs are configured.
            NordaLix.NordaLix.Tabs(GetMenu());
        }

        protected override void OnSleep() {
            NordaLix.NordaLix.PauseMedia();
        }

        protected override void OnResume() {
            NordaLix.NordaLix.ResumeMedia();
        }

        public static async Task<bool> Test() {
            return true;
        }

        /// <summary>
        /// Builds a root item whose five children are added in the order the tabs appear.
        /// </summary>
        public NordaLix.Api.Item GetMenu() {
            var menu = new NordaLix.Api.MasterItem("Kids Corner") {
                Title = "Kids Corner",
            };


            // LoadAll is set only on this list.
            menu.AddChild(new WPVSGroupList(Site, TVSHOWS) { Title = "TV Shows", Icon = "icons8_tv.png", LoadAll = true, });
            menu.AddChild(new WPVSVideoList(Site, MOVIES) { Title = "Movies", Icon = "icons8_camcorder_pro.png", });
            // Passes an empty string where the Movies list passes MOVIES.
            menu.AddChild(new WPVSVideoList(Site, "") { Title = "New", Icon = "icons8_clock_8.png", });
            menu.AddChild(new WPVSSearch(Site) { Title = "Search", Icon = "icons8_search.png" });
            menu.AddChild(new PritarioPublisher() { Title = "Parents", Icon = "icons8_parenting.png" });

            return menu;
        }
    }
}
