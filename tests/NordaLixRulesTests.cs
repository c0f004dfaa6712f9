using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NordaLix.Api.iTunes;
using NordaLix.Api.Vimeo;
using NordaLix.Api.Wordpress;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Platform;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NordaLix's library jobs that have no screen of their own (settings, platform utilities, the
    /// pull-to-refresh view model) and the rules under the example's jobs, in this process on the
    /// phone stand-in (process-wide, so alone).
    /// </summary>
    [Collection("Phone")]
    public class NordaLixRulesTests
    {
        /// <summary>NordaLix's defaults (its design) need the platform.</summary>
        public NordaLixRulesTests() => Phone.Init("Android");

        /// <summary>A phone with a new app on it; its screen pumps the main thread, where the platform does its work.</summary>
        static Screen Start(string platform, string properties)
        {
            // Each call re-initialises the process-wide phone with this properties file, so
            // calling it again with the same file acts as an app restart.
            Phone.Init(platform, "Phone", properties);
            return new Screen(new Application());
        }

        [Fact]
        public void SettingsKeepTypedJsonListDictionaryAndSecureValuesAcrossARestart()
        {
            string file = Path.GetTempFileName();
            var screen = Start("Android", file);
            Settings.Set("name", "Gear");
            Settings.Set("on", true);
            Settings.Set("count", 42L);
            Settings.Set("object", JObject.Parse("{\"a\": {\"b\": 1}}"));
            Settings.Set("array", JArray.Parse("[1, \"two\"]"));
            Settings.Set("list", new List<string> { "x", "y" });
            Settings.Set("dict", new Dictionary<string, string> { ["k"] = "v" });
            Assert.Equal("token", Settings.SetSecure("token", "s3cret").Result);
            Settings.Set("gone", "soon");
            Settings.Remove("gone");
            // Pumps the main thread before the restart, so that work the platform queued there for
            // the writes above has run.
            screen.Execute("show");

            Start("Android", file);
            Assert.Equal(("Gear", true, 42L), (Settings.GetString("name"), Settings.GetBoolean("on"), Settings.GetLong("count")));
            Assert.Equal(1L, (long)Settings.GetObject("object")["a"]["b"]);
            Assert.Equal("two", (string)Settings.GetArray("array")[1]);
            Assert.Equal(new[] { "x", "y" }, Settings.GetList("list"));
            Assert.Equal("v", Settings.GetDict("dict")["k"]);
            Assert.Equal("s3cret", Settings.GetSecure("token").Result);
            // The removed key is still absent after the restart, so Remove reaches storage.
            Assert.Null(Settings.GetString("gone"));
            // Missing keys give the supplied default, or false for a boolean; a missing object
            // gives null and a missing list an empty list.
            Assert.Equal(("none", false, 7L), (Settings.Get("missing", "none"), Settings.GetBoolean("missing"), Settings.Get("missing", 7L)));
            Assert.Null(Settings.GetObject("missing"));
            Assert.Empty(Settings.GetList("missing"));
            // RemoveSecure is asynchronous; waiting makes the read below see the removal.
            Settings.RemoveSecure("token").Wait();
            Assert.Null(Settings.GetSecure("token").Result);
        }

        [Fact]
        public void CacheAnswersItsValueUntilItExpiresThenDropsIt()
        {
            Start("Android", Path.GetTempFileName());
            Settings.SetCache("feed", "cached");
            Assert.Equal("cached", Settings.GetCache("feed"));
            Assert.Equal("cached", Settings.GetCache("feed", Settings.MINUTE));
            // A maximum age of 0 makes the entry count as expired, and that read also deletes it
            // from storage, as the next line shows.
            Assert.Null(Settings.GetCache("feed", 0));
            Assert.Null(Settings.GetString(Settings.CacheKey("feed")));
            // A cached value that is not JSON counts as absent and is removed when read.
            Settings.Set(Settings.CacheKey("broken"), "not json");
            Assert.Null(Settings.GetCache("broken"));
            Assert.Null(Settings.GetString(Settings.CacheKey("broken")));
            Assert.Equal("none", Settings.GetCache("missing", "none"));
        }

        [Fact]
        public void PlatformUtilitiesDialFontsOnPlatformOpenUrlAndDocuments()
        {
            var screen = Start("Android", Path.GetTempFileName());
            var utils = PlatformUtilsInterface.Instance;
            // The dialled text is normalised before opening: "TEL:(555) 123" is logged as "open
            // tel:555-123".
            Assert.True(utils.DialNumber("TEL:(555) 123"));
            // Text that is not a link opens nothing; the log below goes straight from the tel line
            // to the https line.
            PlatformUtilsInterface.OpenUrl("not a link");
            PlatformUtilsInterface.OpenUrl("https://www.oblavel.com/help");
            Assert.StartsWith("open tel:555-123\nopen https://www.oblavel.com/help\n(no page)", screen.Execute("show"));
            // On Android the family after "#" defaults to the file name without its extension.
            Assert.Equal(("Font.ttf#Font", "Font.ttf#Name"), (utils.GetFont("Font.ttf"), utils.GetFont("Font.ttf", "Name")));
            // On Android the first argument wins, whatever the number of arguments.
            Assert.Equal((1, 1.5, "a"), (PlatformUtilsInterface.OnPlatform(1, 2), PlatformUtilsInterface.OnPlatform(1.5, 2, 3), PlatformUtilsInterface.OnPlatform("a", "w", "m", "i")));

            string home = Environment.GetEnvironmentVariable("HOME"), documents = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The documents folder is taken from HOME, so pointing HOME at a temporary
                // directory keeps the test out of the real home.
                Environment.SetEnvironmentVariable("HOME", documents);
                documents = Directory.CreateDirectory(Path.Combine(documents, "Documents")).FullName;
                Assert.Equal(documents, utils.GetDocumentsFolder());
                Assert.Equal(Path.Combine(documents, "Library"), utils.GetLibraryFolder());
                // GetLibraryFolder creates the Library folder when it is missing.
                Assert.True(Directory.Exists(Path.Combine(documents, "Library")));
                File.WriteAllText(Path.Combine(documents, "notes.txt"), "oil the chain");
                // OpenFile takes a path relative to the documents folder.
                using (var reader = new StreamReader(utils.OpenFile("notes.txt").Result))
                    Assert.Equal("oil the chain", reader.ReadToEnd());
            }
            finally
            {
                // HOME is process-wide, so it is restored even when an assertion fails.
                Environment.SetEnvironmentVariable("HOME", home);
            }

            // The same utils instance follows the platform set afterwards, so fonts and OnPlatform
            // are chosen on each call. On iOS "Font.ttf" becomes "Font".
            Phone.Init("iOS");
            Assert.Equal(("Font", 2, "i"), (utils.GetFont("Font.ttf"), PlatformUtilsInterface.OnPlatform(1, 2), PlatformUtilsInterface.OnPlatform("a", "w", "m", "i")));
            Phone.Init("UWP");
            // On UWP the font path gets the "/Assets/" prefix and the "#family" suffix.
            Assert.Equal(("/Assets/Font.ttf#Font", "w"), (utils.GetFont("Font.ttf"), PlatformUtilsInterface.OnPlatform("a", "w", "m", "i")));
        }

        [Fact]
        public void PullToRefreshViewModelFillsItemsWhenItsTimerFires()
        {
            var screen = Start("Android", Path.GetTempFileName());
            var model = new PullToRefreshViewModel();
            model.Items.Add("old");
            // Refresh empties Items at once and marks the model busy; the 100 items arrive later
            // from the timer.
            model.RefreshCommand.Execute(null);
            Assert.True(model.IsBusy);
            Assert.Empty(model.Items);
            // Polls for up to 15 seconds, pumping the main thread every half second, because the
            // refresh timer's work runs only when the main thread is pumped.
            for (var until = DateTime.Now.AddSeconds(15); model.IsBusy && DateTime.Now < until; screen.Execute("show"))
                Thread.Sleep(500);
            Assert.False(model.IsBusy);
            Assert.Equal(100, model.Items.Count);
            // Items start with the refresh time in the "F" format. Only the first 10 characters
            // are compared so that the clock moving during the wait does not matter.
            Assert.Equal(DateTime.Now.ToString("F").Substring(0, 10), model.Items[0].Substring(0, 10));
        }

        [Fact]
        public void SoundCloudChannelReadFromAnRssUrlTakesItsFieldsAndTracks()
        {
            var feed = new NordaLix.Api.SoundCloud.SoundCloudRSSChannel("480011", Host.Server.Url + "/users/soundcloud:users:480011/sounds.rss");
            Assert.Equal(("Pritario Radio", "Short movie reviews for parents, every week.", "https://soundcloud.com/pritario", 4),
                (feed.Title, feed.Body, feed.Link, feed.Children.Count));
            Assert.Equal(Host.Server.Url + "/img/soundcloud/u480011-3000x3000.jpg", feed.Image);
            Assert.Equal("https://soundcloud.com/pritario/movie-minute-garden-of-paper-kites", feed.Children[0].Link);

        }

        [Fact]
        public async Task WordPressAnswersNullPastTheLastPageAndThrowsTheSitesMessageOtherwise()
        {
            var site = new Wordpress(Host.Server.Url, "wrong-key");
            // A page past the last answers null rather than throwing.
            Assert.Null(await Wordpress.Request(site.Wpv2 + "posts?per_page=20&page=9"));
            Assert.Equal("No route was found matching the URL and request method.", (await Assert.ThrowsAsync<Exception>(() => Wordpress.Request(site.Wpv2 + "pages"))).Message);
            Assert.Equal("The API key is not valid for this site.", (await Assert.ThrowsAsync<Exception>(() => Wordpress.Api(site, "login", new Dictionary<string, string>()))).Message);
            // PATCH is not a method Request sends, so it throws before any request.
            Assert.Equal("Invalid Http Method", (await Assert.ThrowsAsync<Exception>(() => Wordpress.Request(site.Wpv2 + "posts", null, "PATCH"))).Message);
            Assert.Equal("false", await Wordpress.Api(new Wordpress(Host.Server.Url, "kidscorner-demo-key"), "user_exists"));
            // A JSON null message reads as null.
            Assert.Null(JsonUtils.GetString(JObject.Parse("{\"message\": null}"), Wordpress.MESSAGE));
            var posts = new WordpressPosts(site, "");
            await posts.LoadData();
            Assert.Equal(6, posts.Children.Count);
            // Once no page is left, the next call answers empty and marks the list NOMORE.
            Assert.Empty(await posts.GetNextChildren());
            Assert.Equal(WordpressItemList.NOMORE, posts.Page);
        }

        [Fact]
        public async Task VimeoListsAskAgainForAFailedPageAndStartOverOnReloadAndCellsShareAThumbnailLoad()
        {
            // API_URL and PerPage are static, so they are kept here and put back in the finally
            // block for the other tests.
            string url = Vimeo.API_URL;
            int perPage = Vimeo.PerPage;
            async Task<string[]> Next(NordaLix.Api.Item list)
            {
                try { return (await list.GetNextChildren()).Select(c => c.Title).ToArray(); }
                catch (Exception) { return new string[0]; }
            }
            try
            {
                Vimeo.AccessToken = "geartube-demo-token";
                // Two per page, so that each two-item list has a second page to fetch.
                Vimeo.PerPage = 2;
                foreach (var (list, second) in new (NordaLix.Api.Item, string)[] { (new VimeoAlbumList(), "Behind the Scenes"), (new VimeoProjectList(), "Season One") })
                {
                    Vimeo.API_URL = Host.Server.Url + "/vimeo";
                    await list.LoadData();
                    // A closed local port makes the next page fail. Next swallows the error and
                    // answers an empty list.
                    Vimeo.API_URL = "http://127.0.0.1:1";
                    Assert.Empty(await Next(list));
                    Vimeo.API_URL = Host.Server.Url + "/vimeo";
                    // With the server back, the same second page is asked for again, so a failed
                    // page does not move the list on.
                    Assert.Equal(new[] { second }, await Next(list));
                    // Clear followed by LoadData starts over from the first page, so the next page
                    // is once more the second item.
                    list.Clear();
                    await list.LoadData();
                    Assert.Equal(new[] { second }, await Next(list));
                }
                string icon = "vimeo://project?id=8200401";
                var icons = await Task.WhenAll(NordaLix.NordaLix.LoadImage(icon), NordaLix.NordaLix.LoadImage(icon));
                Assert.Equal(new[] { Host.Server.Url + "/img/vimeo/v612000112-640x360.jpg" }, icons.Distinct());
            }
            finally
            {
                (Vimeo.API_URL, Vimeo.PerPage) = (url, perPage);
            }
        }

        [Fact]
        public void PageHeaderShowsTheOwnerFromTheOwnerLevelAVideoTakesItsFixedHeightAndSwipeViewsShowTheirViews()
        {
            var video = new NordaLix.Api.StaticItem { Title = "Truing", IsSingle = true, Owner = new NordaLix.Api.StaticItem { Title = "Gear Garage" } };
            IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));
            var header = new NordaLix.UI.SimpleHeaderRenderer().GetContentView(video, null, null, new LightTheme { PageBody = Design.OWNER });
            Assert.Equal("Gear Garage", All(header).OfType<Label>().Last().Text);
            // A width of 0 leaves WidthRequest unset at -1, while the height is fixed at 200.
            var frame = new NordaLix.UI.VideoComponent(null, NordaLix.NordaLix.Design) { Width = 0, Height = 200 }.CreateView();
            Assert.Equal((200.0, -1.0), (frame.HeightRequest, frame.WidthRequest));
            var views = new List<View> { new Label { Text = "poster" } };
            var swipe = new NordaLix.SwipeView(views);
            // The template hands back the very view it was given.
            Assert.Same(views[0], ((DataTemplateSelector)swipe.ItemTemplate).SelectTemplate(views[0], swipe).CreateContent());
        }

        [Fact]
        public void TableKeepsItsRefreshWrapperAndWebViewItsScrollLockWhenSetAgain()
        {
            var table = new AdvancedTableView { PullToRefresh = true };
            // Setting PullToRefresh to true again must not wrap the table twice, so the refresh
            // layout's content is still the table itself.
            table.PullToRefresh = true;
            Assert.Same(table, ((Refractored.XamForms.PullToRefresh.PullToRefreshLayout)table.MainView).Content);

            var web = new AdvancedWebView { AllowScroll = false };
            var renderer = new AdvancedWebViewRenderer(Phone.Activity);
            renderer.SetElement(web);
            web.BackgroundColor = Color.Red;
            // Counts the handlers on the platform view's private Touch event through reflection,
            // since the event exposes no count of its own.
            int Handlers() => (typeof(Android.Views.View).GetField("Touch", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(renderer.Control) as Delegate)?.GetInvocationList().Length ?? 0;
            // With AllowScroll off the renderer adds one touch handler, and an unrelated property
            // change such as the background colour does not add a second.
            Assert.Equal(1, Handlers());
            web.AllowScroll = true;
            web.BackgroundColor = Color.Blue;
            // Turning AllowScroll back on removes that handler, and the next property change does
            // not bring it back.
            Assert.Equal(0, Handlers());
        }

        [Fact]
        public void ITunesArtistResultsTakeArtistFieldsAndTracksTheirOwnerArtworkAndKind()
        {
            var json = JObject.Parse(@"{""resultCount"": 4, ""results"": [
                {""wrapperType"": ""artist"", ""artistName"": ""OblaVel"", ""artistLinkUrl"": ""https://x.example/a?b=1"", ""artistId"": 1, ""trackName"": ""no""},
                {""wrapperType"": ""software"", ""kind"": ""software"", ""trackId"": 2, ""trackName"": ""Notes"", ""trackViewUrl"": ""https://x.example/t"",
                 ""artistId"": 1, ""artistName"": ""OblaVel"", ""description"": ""A notebook."", ""artworkUrl512"": ""i.png""},
                {""wrapperType"": ""collection"", ""collectionType"": ""Album"", ""trackId"": 3},
                {""kind"": ""song"", ""trackId"": 4}]}");
            string token = iTunes.AffiliateToken;
            iTunes.AffiliateToken = "tok";
            try
            {
                var lookup = new iTunesLookup("1", iTunes.FIELD_ID, iTunes.MEDIA_SOFTWARE);
                lookup.SetJson(json);
                // The artist row fills the lookup itself, not its trackName. The token is joined
                // with "&" because the link already has a query.
                Assert.Equal(("1", "OblaVel", "https://x.example/a?b=1&at=tok", "artist", null, null), (lookup.Id, lookup.Title, lookup.Link, lookup.Suffix, lookup.Body, lookup.Owner));
                var app = (iTunesItem)lookup.Children[0];
                // The track link has no query, so the token starts one with "?".
                Assert.Equal(("2", "Notes", "https://x.example/t?at=tok", "A notebook.", "i.png", "software", "software"),
                    (app.Id, app.Title, app.Link, app.Body, app.Icon, app.Suffix, app.GetKind()));
                Assert.Equal(("1", "OblaVel"), (app.Owner.Id, app.Owner.Title));
                // Suffix comes from kind when a row has one, otherwise from collectionType; the
                // artist row is not a child of the lookup.
                Assert.Equal(new[] { "software", "Album", "song" }, lookup.Children.Select(c => c.Suffix));
                var search = new iTunesItem(null, "search");
                search.SetJson(json);
                // A search with a null id keeps all four rows as children, the artist row
                // included, and has no title.
                Assert.Equal((4, null, ""), (search.Children.Count, search.Title, search.GetKind()));
            }
            finally
            {
                iTunes.AffiliateToken = token;
            }
        }

        [Fact]
        public void CategoryTreeNestsByParentAndPrunesBranchesWithoutPosts()
        {
            // 90 is the root. Classic (1 post) hangs under Cartoons, Empty (0 posts) under
            // Puppets, and Orphan points at a parent that is not in the rows.
            var rows = JArray.Parse(@"[{""id"": 90, ""parent"": 0, ""count"": 0, ""name"": ""TV""}, {""id"": 91, ""parent"": 90, ""count"": 0, ""name"": ""Cartoons""},
                {""id"": 94, ""parent"": 91, ""count"": 1, ""name"": ""Classic""}, {""id"": 93, ""parent"": 90, ""count"": 0, ""name"": ""Puppets""},
                {""id"": 96, ""parent"": 93, ""count"": 0, ""name"": ""Empty""}, {""id"": 92, ""parent"": 90, ""count"": 2, ""name"": ""Nature""},
                {""id"": 99, ""parent"": 404, ""count"": 5, ""name"": ""Orphan""}]");
            // The host is a closed port: GetAll builds the tree from the given rows alone.
            var list = new WordpressCategories(new Wordpress("http://127.0.0.1:1"), "90") { LoadAll = true };
            var tree = list.GetAll(rows);
            // Only children of 90 are listed. Puppets is dropped because no category in its branch
            // has posts, and Orphan is never reached.
            Assert.Equal(new[] { "Cartoons", "Nature" }, tree.Select(c => c.Title));
            var cartoons = Assert.IsType<WordpressCategories>(tree[0]);
            // A category with subcategories comes back already loaded and marked NOMORE; a
            // category with posts and no kept children becomes a WordpressPosts.
            Assert.True(cartoons.DataLoaded);
            Assert.Equal(WordpressItemList.NOMORE, cartoons.Page);
            Assert.Equal("Classic", Assert.IsType<WordpressPosts>(Assert.Single(cartoons.Children)).Title);
            Assert.IsType<WordpressPosts>(tree[1]);
            Assert.Equal(WordpressItemList.NOMORE, list.Page);
        }

        [Fact]
        public async Task CategoriesListTheirDirectChildrenFromTheSiteAndOpenOnlyTheirOwnPosts()
        {
            new Application();
            var top = new WordpressCategories(new Wordpress(Host.Server.Url), "0");
            await top.LoadData();
            Assert.Equal(new[] { "Articles", "Movies", "Netflix", "Top 10", "TV Movies", "TV Shows" }, top.Children.Select(c => c.Title));
            var articles = top.Children[0];
            await articles.LoadData();
            Assert.Equal("How We Review Movies", Assert.Single(articles.Children).Title);
        }

        [Fact]
        public void AdvancedWebViewKeepsToItsUrlOrDomainAndAnyModeGoesAnywhere()
        {
            bool Cancelled(int mode, string url)
            {
                var web = new AdvancedWebView { Mode = mode, Original = "https://a.example/page" };
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)web).SendNavigating(args);
                return args.Cancel;
            }
            // In URL mode only the exact starting URL passes; a trailing slash or another host is
            // cancelled, while file URLs always pass.
            Assert.Equal(new[] { false, true, true, false }, new[] { "https://a.example/page", "https://a.example/page/", "https://b.example/page", "file:///x" }
                .Select(u => Cancelled(AdvancedWebView.URL, u)));
            // In DOMAIN mode any path on the starting host passes.
            Assert.Equal(new[] { false, true, false }, new[] { "https://a.example/other?q=1", "https://b.example/page", "file:///x" }
                .Select(u => Cancelled(AdvancedWebView.DOMAIN, u)));
            Assert.False(Cancelled(AdvancedWebView.ANY, "https://b.example/page"));
        }

        [Fact]
        public void AdvancedLabelSplitsAnchorsIntoLinkSectionsAndRaisesLinkClicked()
        {
            // A single-quoted href gives no link, and the list ends with an empty section.
            var sections = AdvancedLabel.ProcessString("a <a href=\"http://x.example/1\">b</a> c <a href='y'>d</a>");
            Assert.Equal(new[] { ("a ", ""), ("b", "http://x.example/1"), (" c ", ""), ("d", ""), ("", "") }, sections.Select(s => (s.Text, s.Link ?? "")));

            // Bare URLs in HtmlText become link spans as well as anchors do.
            var label = new AdvancedLabel { HtmlText = "See http://x.example/2, then <a href=\"http://x.example/3\">this</a>." };
            string clicked = null;
            label.LinkClicked += (s, e) => clicked = (string)e.Parameter;
            var spans = label.FormattedText.Spans;
            Assert.Equal("See http://x.example/2, then this.", string.Concat(spans.Select(s => s.Text)));
            var link = spans.Single(s => s.Text == "http://x.example/2");
            Assert.Equal(AdvancedLabel.LINK_COLOR, link.TextColor);
            // Plain text spans carry no tap recognizer.
            Assert.Empty(spans.First().GestureRecognizers);
            ((TapGestureRecognizer)link.GestureRecognizers[0]).Command.Execute(((TapGestureRecognizer)link.GestureRecognizers[0]).CommandParameter);
            Assert.Equal("http://x.example/2", clicked);
        }
    }
}
