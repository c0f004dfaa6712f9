/*
 * Checks Pritario in two ways: end to end through Host.Run, by reading printed screens, and inside
 * this process, by building WordpressPost objects from JSON and passing them to ReviewRenderer,
 * ReviewCellRenderer and the static rules on Pritario.Pritario. The in-process helpers build a
 * post with chosen categories and meta, walk an element's logical children to collect
 * Xamarin.Forms views, and read the label texts. SwipeViews and the content and rent/buy facts
 * call Platform.Phone.Init, which sets the platform and idiom for the whole process, so that class
 * sits in the "Phone" collection.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaLix.Api.Wordpress;
using Pritario;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Pritario's jobs, run from its example as a person does.</summary>
    public class PritarioTests
    {
        [Fact]
        public void ListsReviewsInReviewCellsAndOtherPostsInDefaultCells()
        {
            // Index 0 is the first screen, printed before any command.
            string screen = Host.Run("Pritario", "Android")[0];
            // Splitting on the cell marker and dropping the text before the first cell leaves one
            // string per cell.
            var cells = screen.Split("    cell:").Skip(1).ToArray();
            Assert.Equal(6, cells.Length);
            Assert.Contains("label: The Lighthouse Keeper’s Dog", cells[0]);
            Assert.Contains("label: An invented review of an invented film", cells[0]);
            // A review cell shows the quality as a star image and the content score as a signed
            // number.
            Assert.Contains("label: Quality:  \n      image: resource Pritario.Images.4stars.png\n      label: Content: \n      label: +3", cells[0]);
            Assert.Contains("image: resource Pritario.Images.1stars.png", cells[3]);
            Assert.Contains("label: How We Review Movies", cells[5]);
            // The sixth post is not a review, so its default cell has no quality row.
            Assert.DoesNotContain("Quality:", cells[5]);
        }

        [Fact]
        public void OpensAReviewPageWithItsHeaderContentTableEmbedAndSections()
        {
            // screens[1], screens[3] and screens[5] are the three review pages, with a back step
            // between each.
            var screens = Host.Run("Pritario", "Android", "tap The Lighthouse Keeper’s Dog", "back", "tap Garden of Paper Kites", "back", "tap Harbor Street");
            // A review page stacks the poster, tagline, quality and content rows, the ticket
            // button, and the header row of the content table, followed by the embed.
            Assert.Contains("image: url " + Host.Server.Url + "/img/wp/the-lighthouse-keepers-dog-1024x576.png\n" +
                "      label: \"A LOYAL TAIL\"\n      label: Quality:  \n      image: resource Pritario.Images.4stars.png\n" +
                "      label: Content: \n      label: +3\n      button: [Buy Tickets]\n      label:  \n      label: None\n" +
                "      label: Light\n      label: Moderate\n      label: Heavy\n      label: Language\n      label: Violence\n" +
                "      label: Sex\n      label: Nudity\n      web: html", screens[1]);
            // The content text is split into pairs of heading and text labels.
            Assert.Contains("label: What You Need To Know:\n      label: Warm, funny and safe for the whole family.\n" +
                "      label: Content:\n      label: Foul Language:\n      label: None.\n      label: Violence:\n" +
                "      label: A boat nearly capsizes in a storm.\n", screens[1]);
            Assert.Contains("label: Alcohol Use:\n      label: A sailor drinks cider.\n      label: More Detail:\n" +
                "      label: An invented review of an invented film: a shaggy dog and an old keeper save a fishing boat.", screens[1]);
            Assert.Contains("label: What You Need To Know:\n      label: Gentle story with a sad middle part.", screens[3]);
            Assert.Contains("label: Miscellaneous Immoality:\n      label: A lie is told and later confessed.", screens[3]);
            Assert.Contains("label: Content:\n      label: Mostly gunfights and shouting.\n      label: More Detail:", screens[5]);
        }

        [Fact]
        public void RentBuyOpensTicketsOrTheFirstStoreAndNoneForUnacceptablePosts()
        {
            // android[2], [5] and [8] are the open lines after each button tap, and android[10]
            // and [12] are two review pages.
            var android = Host.Run("Pritario", "Android", "tap The Lighthouse Keeper’s Dog", "tap Buy Tickets", "back",
                "tap Garden of Paper Kites", "tap Rent | Buy", "back", "tap Snow Day Special", "tap Rent | Buy", "back",
                "tap Midnight Racers", "back", "tap Harbor Street");
            // A film in theaters shows Buy Tickets, which opens the ticket address.
            Assert.StartsWith("open https://tickets.pritario.example/lighthouse-keepers-dog\n", android[2]);
            // Some store addresses get the affiliate tag appended as a query parameter, while
            // others, as on the next line, open unchanged.
            Assert.StartsWith("open https://store.pritario.example/prime/garden-of-paper-kites?tag=YOUR_AMAZON_AFFILIATE_TAG\n", android[5]);
            Assert.StartsWith("open https://store.pritario.example/netflix/snow-day-special\n", android[8]);
            Assert.Contains("== Midnight Racers ==", android[10]);
            Assert.Contains("== Harbor Street ==", android[12]);
            // Joining both pages into one string catches a button on either of them.
            Assert.DoesNotContain("button:", android[10] + android[12]);

            var ios = Host.Run("Pritario", "iOS", "tap Garden of Paper Kites", "tap Rent | Buy");
            // On iOS the same post opens a different store, so which store comes first depends on
            // the platform.
            Assert.StartsWith("open https://store.pritario.example/itunes/garden-of-paper-kites\n", ios[2]);
        }
    }

    /// <summary>The rules under the jobs, on Pritario's classes in this process (the idiom is process-wide, so alone).</summary>
    [Collection("Phone")]
    public class PritarioRuleTests
    {
        /// <summary>
        /// Serializes an anonymous object to JSON and parses it back, so callers can pass meta as a
        /// dictionary or as an anonymous object and the post sees plain JSON properties either way.
        /// </summary>
        static WordpressPost Post(object categories, object meta, string title = "Kites") =>
            new WordpressPost(new Wordpress("http://127.0.0.1:1"), JObject.Parse(JsonConvert.SerializeObject(new { id = 1, author = 1, type = "post", title = new { rendered = title }, categories, meta })));

        /// <summary>
        /// A post whose only category is MOVIES, with the given meta.
        /// </summary>
        static WordpressPost Review(object meta) => Post(new[] { Pritario.Pritario.MOVIES }, meta);

        /// <summary>
        /// Walks the tree depth first, with each parent before its children, through the logical
        /// children.
        /// </summary>
        static IEnumerable<Element> All(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        /// <summary>
        /// FormattedText is used when set, otherwise Text; empty and null texts are dropped, but a
        /// single space is kept.
        /// </summary>
        static string[] Texts(Element e) => All(e).OfType<Label>()
            .Select(l => l.FormattedText?.ToString() ?? l.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();

        /// <summary>
        /// Runs Init first so the renderer lays out for the given idiom; each call resets that
        /// process-wide state.
        /// </summary>
        static List<View> SwipeViews(string idiom, object meta)
        {
            Platform.Phone.Init("Android", idiom);
            return new ReviewRenderer().GetSwipeViews(Review(meta), NordaLix.NordaLix.Design);
        }

        [Fact]
        public void ContentTableSitsBesideThePosterOnATabletAndBelowItOnAPhoneWithOneLitCellPerRow()
        {
            // Content_L "No" scores 0, "*" scores 1, "* *" scores 2 and " * * * " scores 3, so row
            // i of the table lights column i.
            var meta = new Dictionary<string, string> { ["Content_L"] = "No", ["Content_V"] = "*", ["Content_S"] = "* *", ["Content_N"] = " * * * " };
            var tablet = SwipeViews("Tablet", meta);
            var phone = SwipeViews("Phone", meta);
            // A tablet gets one swipe view with the table inside it, while a phone gets two, with
            // the table moved into the second.
            Assert.Single(tablet);
            Assert.Contains("Language", Texts(tablet[0]));
            Assert.Equal(2, phone.Count);
            Assert.DoesNotContain("Language", Texts(phone[0]));
            Assert.Equal(new[] { " ", "None", "Light", "Moderate", "Heavy", "Language", "Violence", "Sex", "Nudity" }, Texts(phone[1]));
            // Frames 14 wide are the table's squares, and any square not dark gray counts as lit.
            var lit = All(phone[1]).OfType<Frame>().Where(f => f.WidthRequest == 14).Select(f => f.BackgroundColor != Color.DarkGray).ToArray();
            // There are sixteen squares in four rows of four, where i / 4 is the row and i % 4 the
            // column, so only the diagonal squares 0, 5, 10 and 15 are lit.
            Assert.Equal(Enumerable.Range(0, 16).Select(i => i / 4 == i % 4), lit);
            // With meta holding Content_V alone, the phone gets a single view.
            Assert.Single(SwipeViews("Phone", new { Content_V = "*" }));
        }

        [Fact]
        public void MediaEmbedPrefersYouTubeThenFacebookThenSoundCloud()
        {
            // The embed is the only WebView in the last swipe view and is read back through its
            // HTML source.
            string Embed(object meta) => ((HtmlWebViewSource)All(SwipeViews("Phone", meta).Last()).OfType<WebView>().Single().Source).Html;
            // YouTube wins even when the other two are set, and its watch address becomes an embed
            // address for the same video id.
            Assert.Contains("youtube.com/embed/Lk9dQ2sPo7a", Embed(new { youtube = "https://www.youtube.com/watch?v=Lk9dQ2sPo7a", facebook = "f", soundcloud = "s" }));
            Assert.Contains("facebook.com", Embed(new { facebook = "https://social.example/v/1", soundcloud = "https://sc.example/a" }));
            Assert.Contains("soundcloud", Embed(new { soundcloud = "https://sc.example/a" }));
        }

        [Fact]
        public void IsReviewNeedsLoadedDataInAReviewCategory()
        {
            // A review category makes the post a review even next to an unrelated category id such
            // as 3.
            Assert.True(Pritario.Pritario.IsReview(Post(new[] { Pritario.Pritario.TVSHOWS, 3L }, new { })));
            Assert.True(Pritario.Pritario.IsReview(Post(new[] { Pritario.Pritario.TVMOVIES }, new { })));
            // ARTICLES and INTHEATERS do not count as review categories on their own.
            Assert.False(Pritario.Pritario.IsReview(Post(new[] { Pritario.Pritario.ARTICLES, Pritario.Pritario.INTHEATERS }, new { })));
            // A post made from an id only, with no loaded data, is not a review.
            Assert.False(Pritario.Pritario.IsReview(new WordpressPost(new Wordpress("http://127.0.0.1:1"), "1")));
            // CanRender returns -1 to decline a post that is not a review.
            Assert.Equal(-1, new ReviewCellRenderer().CanRender(Post(new[] { 3L }, new { }), 0));
        }

        [Fact]
        public void ContentScoreIsZeroForNoAndOtherwiseTheLengthWithoutSpaces()
        {
            // "No" and " no. " score 0; otherwise the score is the length with whitespace removed,
            // so "Nonstop" gives 7, "\t*\n**" gives 3 and "Light" gives 5, while blank or null
            // gives -1.
            Assert.Equal(new[] { 0, 0, 7, 1, 2, 3, 5, -1, -1 },
                new[] { "No", " no. ", "Nonstop", "*", "* *", "\t*\n**", "Light", "  ", null }.Select(Pritario.Pritario.ContentScore));
        }

        [Fact]
        public void ContentSplitsIntoHeadedSectionsAndOtherwiseStaysOneBlock()
        {
            string[] Sections(string content)
            {
                Platform.Phone.Init("Android", "Phone");
                var post = Review(new { Content = content });
                // Renders only the content part of the review, with null for two of its arguments.
                return Texts(new ReviewRenderer().GetContentView(post, null, null, NordaLix.NordaLix.Design));
            }
            // A full stop is added to section text that lacks one, &amp; is decoded, a repeated
            // heading such as Violence starts a new section, and "Language:" inside the violence
            // text stays part of it.
            Assert.Equal(new[] { "Content:", "Foul Language:", "Two words.", "Violence:", "A fight. Language: loud.", "Sex:", "None.", "Violence:", "More &." },
                Sections("Foul Language: Two words Violence: A fight. Language: loud. Sex: None. Violence: More &amp;"));
            // Content that starts with plain "Language:" is not split and stays one block under
            // "Content:".
            Assert.Equal(new[] { "Content:", "Language: Two words. Sex: None" }, Sections("Language: Two words. Sex: None"));
            // Empty content gives no labels at all.
            Assert.Empty(Sections(""));
        }

        [Fact]
        public void RentBuyFollowsTheaterStoreOrderAffiliatesAndAcceptability()
        {
            Platform.Phone.Init("Android", "Phone");
            // The title "Kites & Co" becomes Kites%20%26%20Co in the search query, so both spaces
            // and & are percent-encoded.
            string RentBuy(long[] categories, object meta) => Pritario.Pritario.RentBuy(Post(categories, meta, "Kites & Co"));
            long[] theaters = { Pritario.Pritario.MOVIES, Pritario.Pritario.INTHEATERS }, dvd = { Pritario.Pritario.MOVIES };
            // A film in theaters goes to a theater search wrapped in the affiliate link, and the
            // store meta is ignored.
            Assert.Equal("http://www.anrdoezrs.net/links/YOUR_CJ_PUBLISHER_ID/type/dlg/https://www.fandango.com/search?amid=&mid=&ccode=&searchby=keyword&a=&srce=&dte=0&wss=CJAFFILIATE&q=Kites%20%26%20Co&x=0&y=0",
                RentBuy(theaters, new { pritario_rentals_prime = "p" }));
            // For other movies the stores are tried in a fixed order; here the https address wins
            // over the itunes and dvd entries and is wrapped in the affiliate link.
            Assert.Equal("http://www.anrdoezrs.net/links/YOUR_CJ_PUBLISHER_ID/type/dlg/https://pure.example/k",
                RentBuy(dvd, new { pritario_rentals_itunes = "i", pritario_rentals_pureflix = "https://pure.example/k", pritario_rentals_dvd = "d" }));
            // The dvd entry comes before google and gets the affiliate tag appended with & because
            // it already has a query.
            Assert.Equal("https://dvd.example/k?a=1&tag=YOUR_AMAZON_AFFILIATE_TAG", RentBuy(dvd, new { pritario_rentals_dvd = "https://dvd.example/k?a=1", pritario_rentals_google = "g" }));
            // The google address alone is used as it is.
            Assert.Equal("https://google.example/k", RentBuy(dvd, new { pritario_rentals_google = "https://google.example/k" }));
            // On Android an itunes entry alone gives no link.
            Assert.Equal("", RentBuy(dvd, new { pritario_rentals_itunes = "i" }));
            // Acceptability -4 removes the link even for a film in theaters.
            Assert.Equal("", RentBuy(theaters, new { Acceptability = "-4", pritario_rentals_fandango = "f" }));
        }
    }
}
