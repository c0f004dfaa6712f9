/*
 * Runs the GearTube example end to end through Host, which takes a platform name and a list of
 * typed commands and returns one printed screen per step: index 0 is the first screen, and index n
 * is what command n printed. The GearTube helper trims the line breaks at the end of each screen,
 * picks out label texts, and builds the expected text of an image-and-title cell from the server
 * address, so the assertions compare against the text form of the UI. Most facts only go through
 * Host.Run or Host.RunWith. The stream fact sets the platform and YouTube.Http for the whole
 * process, so it shares the "Phone" collection with the Pritario rule tests, and xUnit runs those
 * classes one after another rather than in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NordaLix.Api.YouTube;
using Platform;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NordaLix's example (examples/GearTube) as a person runs it, with its optional fourth argument
    /// (raw, tabs or store) where a job needs one.
    /// </summary>
    public static class GearTube
    {
        /// <summary>
        /// Read from Host.Server on every access rather than stored, so the addresses that Cell and
        /// the facts expect always use the server address current when each assertion is built.
        /// </summary>
        public static string Url => Host.Server.Url;

        /// <summary>The first screen, then each command's (with what the next one printed), each ending in one line break.</summary>
        public static string[] Run(string platform, params string[] commands) =>
            Host.Run("GearTube", platform, commands).Select(p => p.Trim('\n') + "\n").ToArray();

        /// <summary>With the example's option as its fourth argument.</summary>
        public static string[] RunWith(string option, string platform, params string[] commands) =>
            Host.RunWith("GearTube", new[] { platform, Path.GetTempFileName(), option }, commands).Select(p => p.Trim('\n') + "\n").ToArray();

        /// <summary>The non-blank label texts of a screen, in order.</summary>
        public static string[] Labels(string screen) => screen.Split('\n').Select(l => l.Trim())
            .Where(l => l.StartsWith("label: ") && l.Length > 7).Select(l => l.Substring(7)).ToArray();

        /// <summary>A table cell with an image from the server and its title under it.</summary>
        public static string Cell(string image, string title) => "image: url " + Url + image + "\n      label: " + title + "\n";
    }

    /// <summary>
    /// These facts set no process-wide state themselves, which is why, unlike YouTubeStreamTests,
    /// they carry no collection attribute.
    /// </summary>
    public class NordaLixTests
    {
        [Fact]
        public void GearTubeOpensFeaturedWithADrawerOfLatestChannelsPlaylistsExtrasSearchAndMoreOrTabsWithoutDrawer()
        {
            // Screens follow the steps: s[1] is after the first "tap menu", s[2] after "tap
            // Latest", s[4] after "tap Channels", s[5] after "tap Trail Bike", s[7] after "tap
            // Playlists", s[11] after "search engine", and so on to s[14] after "tap Website"; the
            // drawer-only screens s[3], s[6], s[9] and s[12] go unchecked.
            var s = GearTube.Run("Android", "tap menu", "tap Latest", "tap menu", "tap Channels", "tap Trail Bike", "tap menu",
                "tap Playlists", "tap Beginner Tips", "tap menu", "tap Search", "search engine", "tap menu", "tap More...", "tap Website");
            // The first screen is Featured, with the drawer's menu button printed before its
            // title.
            Assert.StartsWith("[menu]\n== Featured ==\n", s[0]);
            // The featured cell is followed directly by a description label and then the next
            // cell, so this pins both the description text and where it sits.
            Assert.Contains(GearTube.Cell("/img/yt/vi/ULnDHnX0iBS/mqdefault.jpg", "Restoring a 1970s Frame") +
                "      label: Restoring a 1970s Frame. An invented video for the stand-in YouTube service.\n    cell:", s[0]);
            // Labels ending in " ago" are relative times that change with the clock, so every
            // exact list here and below filters them out before comparing.
            Assert.Equal(new[] { "Restoring a 1970s Frame", "Restoring a 1970s Frame. An invented video for the stand-in YouTube service.",
                "Rebuilding a Rusty Derailleur", "Truing a Wheel in Ten Minutes", "Brake Pads Explained" }, GearTube.Labels(s[0]).Where(l => !l.EndsWith(" ago")));
            // s[1] is the open drawer, where every entry is a label in the order the drawer lists
            // it.
            Assert.Equal(new[] { "Featured", "Latest", "Channels", "Playlists", "Albums", "Projects", "Radio", "App Store", "Genres", "Reviews",
                "Pages", "Kids Corner", "Notes", "Search", "More..." }, GearTube.Labels(s[1]));
            // The drawer also prints a header title next to its entries.
            Assert.Contains("== Gear Garage ==", s[1]);
            Assert.Equal(new[] { "Truing a Wheel in Ten Minutes", "Rebuilding a Rusty Derailleur", "Chain Wear: When to Replace", "Fixing a Slow Puncture",
                "Brake Pads Explained", "Winter Storage Checklist", "Restoring a 1970s Frame" }, GearTube.Labels(s[2]).Where(l => !l.EndsWith(" ago")));
            // Latest uses hqdefault thumbnails, while Featured used mqdefault, so the image size
            // depends on the screen.
            Assert.Contains(GearTube.Cell("/img/yt/vi/ESsBL_4fWrv/hqdefault.jpg", "Truing a Wheel in Ten Minutes"), s[2]);
            Assert.Equal(new[] { "Trail Bike Diaries", "Tiny Engine Lab" }, GearTube.Labels(s[4]).Where(l => !l.EndsWith(" ago")));
            // A channel opens as a pushed page, shown by the "<" back marker before its title, and
            // the menu button stays.
            Assert.StartsWith("[menu]\n< == Trail Bike Diaries ==", s[5]);
            Assert.Equal(new[] { "Misty Ridge Loop", "Crossing the Old Ford", "Packing for an Overnight Ride", "Night Ride with Lights" },
                GearTube.Labels(s[5]).Where(l => !l.EndsWith(" ago")));
            Assert.Equal(new[] { "Featured Builds", "Beginner Tips", "Banner" }, GearTube.Labels(s[7]).Where(l => !l.EndsWith(" ago")));
            Assert.Equal(new[] { "Chain Wear: When to Replace", "Fixing a Slow Puncture", "Brake Pads Explained", "Winter Storage Checklist",
                "Packing for an Overnight Ride", "Carburettor Basics" }, GearTube.Labels(s[8]).Where(l => !l.EndsWith(" ago")));
            // Before any query the search screen shows an empty field over an empty table.
            Assert.Contains("search Search...: \n  table:\n", s[10]);
            // "search engine" types and submits the query, and only one video matches it.
            Assert.Equal(new[] { "Building a Tiny Steam Engine" }, GearTube.Labels(s[11]).Where(l => !l.EndsWith(" ago")));
            Assert.Contains("button: [Website]\n      button: [Support]\n      button: [Terms]\n      button: [Privacy]\n", s[13]);
            // On the More page the links are buttons and the apps are labels, so Labels returns
            // only the two app names.
            Assert.Equal(new[] { "GearTube Garage", "OblaVel Notes" }, GearTube.Labels(s[13]));
            // Tapping a link button prints an open line with the address before the next screen.
            Assert.StartsWith("open http://www.oblavel.com\n", s[14]);

            // "tabs" as the fourth argument replaces the drawer with a tab bar of four entries
            // plus More..., and the asterisk marks the selected tab.
            var tabs = GearTube.RunWith("tabs", "Android", "tap Playlists");
            Assert.StartsWith("tabs: [Featured]* [Latest] [Channels] [Playlists] [More...]\n== Featured ==", tabs[0]);
            // Tapping a tab moves the asterisk instead of pushing a page, so no "<" marker
            // appears.
            Assert.StartsWith("tabs: [Featured] [Latest] [Channels] [Playlists]* [More...]\n== Playlists ==", tabs[1]);
        }

        [Fact]
        public void YouTubeVideoShowsItsEmbedOrWithRawVideoAPlayThumbnailOpeningFullScreenWithoutStatusBar()
        {
            // On iOS a YouTube video page embeds the player as a web view pointing at the embed
            // address built from the video id.
            var ios = GearTube.Run("iOS", "tap Truing");
            Assert.Contains("< == Truing a Wheel in Ten Minutes ==\n  table:\n    cell:\n      web: https://www.youtube.com/embed/ESsBL_4fWrv\n" +
                "      label: Truing a Wheel in Ten Minutes\n      label: Feb 1, 2022\n      label: Truing a Wheel in Ten Minutes. An invented video for the stand-in YouTube service.", ios[1]);

            // A tap command names its target by the target's printed form on one line, so the
            // thumbnail is addressed by its image URL followed by the play overlay resource.
            string thumbnail = "tappable: image: url " + GearTube.Url + "/img/yt/vi/ESsBL_4fWrv/hqdefault.jpg image: resource NordaLix.Images.play.png";
            // With "raw", s[1] is the video page showing the thumbnail, s[2] the player after
            // tapping it, and s[3] the page again after going back.
            var raw = GearTube.RunWith("raw", "Android", "tap Truing", "tap " + thumbnail, "back");
            Assert.Contains("      tappable:\n        image: url " + GearTube.Url + "/img/yt/vi/ESsBL_4fWrv/hqdefault.jpg\n        image: resource NordaLix.Images.play.png\n", raw[1]);
            // The player sets the Android Fullscreen window flag, has an empty title, and plays
            // the 720p file from the server.
            Assert.StartsWith("android window: flags Fullscreen\n< ==  ==\n  video: " + GearTube.Url + "/media/yt/ESsBL_4fWrv-720p.mp4\n", raw[2]);
            // Going back resets the window flags to 0 before the video page is printed again.
            Assert.StartsWith("android window: flags 0\n", raw[3]);
            Assert.Contains("< == Truing a Wheel in Ten Minutes ==", raw[3]);
        }

        [Fact]
        public void VimeoAlbumsAndProjectsPageOnTheirVideosAndProjectsShowTheirFirstVideosThumbnail()
        {
            // Steps give s[2] for Albums, s[3] and s[4] for the two scrolls, s[5] for Bedtime and
            // s[6] for its scroll, s[7] for Moon Boat, s[9] for Projects, s[10] for its scroll,
            // and s[11] for Season One.
            var s = GearTube.RunWith("raw", "iOS", "tap menu", "tap Albums", "scroll", "scroll", "tap Bedtime", "scroll", "tap Moon Boat",
                "tap menu", "tap Projects", "scroll", "tap Season One");
            Assert.Equal(new[] { "Animal Friends", "Bedtime Stories" }, GearTube.Labels(s[2]));
            Assert.Contains(GearTube.Cell("/img/vimeo/a7100302-640x360.jpg", "Animal Friends"), s[2]);
            // The first scroll loads the next page, which adds a third album.
            Assert.Equal(new[] { "Animal Friends", "Bedtime Stories", "Behind the Scenes" }, GearTube.Labels(s[3]));
            // A scroll with no further page prints the same screen unchanged, and that is how the
            // end of paging shows.
            Assert.Equal(s[3], s[4]);
            Assert.Equal(new[] { "The Sleepy Owl", "Counting Stars" }, GearTube.Labels(s[5]).Where(l => !l.EndsWith(" ago")));
            Assert.Equal(new[] { "The Sleepy Owl", "Counting Stars", "Moon Boat" }, GearTube.Labels(s[6]).Where(l => !l.EndsWith(" ago")));
            // With "raw", the Vimeo video plays as a native video of the 1080p file, not as a web
            // embed.
            Assert.Contains("< == Moon Boat ==\n  table:\n    cell:\n      video: " + GearTube.Url + "/media/vimeo/612000123-1080p.mp4\n" +
                "      label: Moon Boat\n      label: May 2, 2024\n      label: Moon Boat: an invented short for the stand-in Vimeo service.", s[7]);
            // A project with an empty thumbnail address prints the URI error in place of the
            // image, and the cell still shows its title.
            Assert.Contains("image: error Invalid URI: The URI is empty.\n      label: Drafts\n", s[9]);
            // The other projects take a thumbnail named after a video id.
            Assert.Contains(GearTube.Cell("/img/vimeo/v612000123-640x360.jpg", "Trailers"), s[9]);
            Assert.Contains(GearTube.Cell("/img/vimeo/v612000112-640x360.jpg", "Season One"), s[10]);
            // Opening a project lists its videos.
            Assert.Equal(new[] { "Counting Stars", "Puppy Parade" }, GearTube.Labels(s[11]).Where(l => !l.EndsWith(" ago")));
        }

        [Fact]
        public void SoundCloudChannelListsItsTracksWithThePlayerEmbed()
        {
            // s[2] is the Radio channel after the menu tap, and s[3] is the track page opened by
            // "tap Screen Time".
            var s = GearTube.Run("iOS", "tap menu", "tap Radio", "tap Screen Time");
            Assert.Equal(new[] { "Movie Minute: Garden of Paper Kites", "Movie Minute: The Lighthouse Keeper's Dog", "Movie Minute: Midnight Racers",
                "Parents Ask: Screen Time" }, GearTube.Labels(s[2]));
            Assert.Contains(GearTube.Cell("/img/soundcloud/t1800121-3000x3000.jpg", "Parents Ask: Screen Time"), s[2]);
            // The track page embeds SoundCloud's player with the track's page address
            // percent-encoded in the url parameter, and the description prints "&" as a plain
            // character.
            Assert.Contains("web: https://w.soundcloud.com/player/?visual=true&show_teaser=false&hide_related=true&show_user=false&show_reposts=false" +
                "&url=https%3A%2F%2Fsoundcloud.com%2Fpritario%2Fparents-ask-screen-time\n      label: Parents Ask: Screen Time\n" +
                "      label: Listeners' questions about screen time & bedtime.", s[3]);

        }

        [Fact]
        public void ITunesSearchAndLookupListAppsInAppCellsAndOpenTheirAffiliateLinks()
        {
            // s[2] is the App Store search, s[3] an app page, s[5] the More page, and s[6] the
            // open line printed by the final tap.
            var s = GearTube.Run("iOS", "tap menu", "tap App Store", "tap OblaVel Notes", "tap menu", "tap More...", "tap Notes");
            Assert.Contains("== App Store ==\n  table:\n    cell:\n      " + GearTube.Cell("/img/itunes/1432564301-512.png", "GearTube Garage") +
                "    cell:\n      " + GearTube.Cell("/img/itunes/1432564302-512.png", "OblaVel Notes"), s[2]);
            Assert.Contains("< == OblaVel Notes ==", s[3]);
            // An app page shows the app name, the seller in brackets as a tappable link, and the
            // description.
            Assert.Equal(new[] { "OblaVel Notes", "[OblaVel]", "A plain notebook for ideas and lists." }, GearTube.Labels(s[3]));
            Assert.Equal(new[] { "GearTube Garage", "OblaVel Notes" }, GearTube.Labels(s[5]));
            // The app link opens the store page with the affiliate token appended after uo=4.
            Assert.StartsWith("open https://apps.apple.com/us/app/oblavel-notes/id1432564302?uo=4&at=geartube\n", s[6]);
        }
    }

    /// <summary>In this process, on the phone stand-in (process-wide, so alone).</summary>
    [Collection("Phone")]
    public class YouTubeStreamTests
    {
        [Fact]
        public async Task AVideoYouTubeWontPlayHasNoStream()
        {
            // Host.Phone sets the platform for the whole process, which is why this class sits in
            // the Phone collection.
            Host.Phone("Android");
            // Points the static YouTube client at the test server, so the lookup below goes to
            // that server.
            YouTube.Http = Network.Client(GearTube.Url);
            var video = new YouTubeVideo("NoSuchVideo");
            // LoadOptional still reports success for a video that has no stream, so the only sign
            // of it is a null StreamUrl.
            Assert.True(await video.LoadOptional());
            Assert.Null(video.StreamUrl);
        }
    }

    public class NordaLixAppTests
    {
        [Fact]
        public void AndroidCatalogueListsThePublishersAppsAndLoadsOneAppById()
        {
            // s[2] is the More page on Android, s[3] the open line after tapping an app, and s[5]
            // Kids Corner.
            var s = GearTube.Run("Android", "tap menu", "tap More...", "tap GearTube Garage", "tap menu", "tap Kids Corner");
            // On Android the app list shows icons named by package id, one cell after another.
            Assert.Contains(GearTube.Cell("/img/android/com.oblavel.geartube.png", "GearTube Garage") + "    cell:\n      " +
                GearTube.Cell("/img/android/com.oblavel.notes.png", "OblaVel Notes"), s[2]);
            // Tapping an app opens its Play store page, addressed by package id.
            Assert.StartsWith("open https://play.google.com/store/apps/details?id=com.oblavel.geartube\n", s[3]);
            // Kids Corner shows a single app's store page as a web view, and that web view ends
            // the screen.
            Assert.EndsWith("== Kids Corner ==\n  web: https://play.google.com/store/apps/details?id=com.pritario.kidscorner\n", s[5]);
        }

        [Fact]
        public void WordPressGenreTreeCategorySearchPagingAndTheSitesError()
        {
            // s[2] is Genres, s[3] Cartoons, s[4] Animal, s[7] the search results, s[8] and s[9]
            // the two scrolls, and s[10] the opened post.
            var s = GearTube.Run("Android", "tap menu", "tap Genres", "tap Cartoons", "tap Animal", "tap menu", "tap Reviews", "search review", "scroll",
                "scroll", "tap How We");
            // Genres lists the top-level categories, and tapping one lists its child categories.
            Assert.Equal(new[] { "Cartoons", "Nature and Science" }, GearTube.Labels(s[2]));
            Assert.Equal(new[] { "Animal Cartoons", "Classic Cartoons" }, GearTube.Labels(s[3]));
            // Post cells in a category show the category name under the title.
            Assert.Contains(GearTube.Cell("/img/wp/bumble-and-friends-the-honey-hunt-150x150.png", "Bumble and Friends: The Honey Hunt") + "      label: Animal Cartoons", s[4]);
            Assert.Equal(new[] { "The Lighthouse Keeper’s Dog", "Garden of Paper Kites", "Midnight Racers", "How We Review Movies" },
                GearTube.Labels(s[7]).Where(l => !l.EndsWith(" ago")));
            // Neither scroll after the search changes the results screen.
            Assert.Equal(s[7], s[8]);
            Assert.Equal(s[7], s[9]);
            Assert.Contains("< == How We Review Movies ==\n  table:\n    cell:\n      " + GearTube.Cell("/img/wp/how-we-review-movies-1024x576.png", "How We Review Movies"), s[10]);
        }

        [Fact]
        public void HtmlWebViewRetryViewItemRenderersAndLinksInHtmlLabels()
        {
            // s[2] is Notes, s[3] a note, s[5] About, s[7] Pages, s[8] the retry, s[12] a review
            // post, and s[13] the open line after tapping the link in it.
            var s = GearTube.Run("Android", "tap menu", "tap Notes", "tap Note: Workshop", "back", "tap About", "tap menu", "tap Pages", "tap Tap To Retry",
                "tap menu", "tap Reviews", "search review", "tap How We", "tap all movie reviews");
            Assert.Contains("== Notes ==\n  table:\n    cell:\n      label: Note: Workshop rules\n    cell:\n", s[2]);
            // A note opens as a page of plain label text.
            Assert.EndsWith("< == Workshop rules ==\n  label: Wear gloves. Tidy up.\n", s[3]);
            // About renders its HTML in a web view, and the printed screen gives only the HTML's
            // length.
            Assert.EndsWith("< == About ==\n  web: html (129 chars)\n", s[5]);
            string error = "No route was found matching the URL and request method.";
            // Pages fails with the server's route error, which is shown as a tappable label with a
            // retry prompt under it.
            Assert.EndsWith("== Pages ==\n  tappable:\n    label: " + error + "\n      Tap To Retry\n", s[7]);
            // A retry that fails again prints the error on its own line first and then the same
            // retry view.
            Assert.StartsWith(error + "\n", s[8]);
            Assert.EndsWith("== Pages ==\n  tappable:\n    label: " + error + "\n      Tap To Retry\n", s[8]);
            // Links inside HTML labels are printed in brackets, which lets "tap all movie reviews"
            // reach them.
            Assert.Contains("label: How We Review Movies\n      label: Mar 1, 2024\n      label: Each review gives a quality rating from one to four stars and an acceptability score from -4 to +4.\n        See [all movie reviews].", s[12]);
            Assert.StartsWith("open " + GearTube.Url + "/category/movies/\n", s[13]);
        }

        [Fact]
        public void PurchaseOnlyLoginOffersRestoreAndSubscriptionsSignupIsRefusedByTheUnpaidStore()
        {
            // With "store", the app starts on a login screen instead of the drawer; Restore
            // Purchase with nothing bought raises an alert, and Signup on Android opens the site's
            // signup address.
            var android = GearTube.RunWith("store", "Android", "tap Restore Purchase", "tap Signup");
            Assert.Contains("button: [Login]\n  label: [Signup →]\n  label: [Terms of Service]\n  label: [Privacy Policy]\n  label: [Restore Purchase]\n", android[0]);
            Assert.StartsWith("alert: Error: You have not purchased [OK]\n==  ==", android[1]);
            Assert.StartsWith("open " + GearTube.Url + "/signup/\n==  ==", android[2]);

            // ios[1] is the Sign Up page, ios[4] the page after Subscribe, ios[5] after Skip
            // registration, and ios[6] after Close.
            var ios = GearTube.RunWith("store", "iOS", "tap Signup", "type Email new.rider@example.com", "type Password secret123", "tap Subscribe",
                "tap Skip registration", "tap Close");
            // On iOS, Signup opens a native page with the monthly plan already checked and both
            // fields empty.
            Assert.Contains("< == Sign Up ==\ntoolbar: [Close]\n  radio: [Monthly ($1.99/month)] (checked)\n  entry Email: \n  entry Password: \n  button: [Subscribe]\n  label: [Skip registration]\n", ios[1]);
            string refused = "label: The store could not complete the purchase of geartube.monthly.\n";
            // The store refuses the purchase, and the refusal is shown as a label under the
            // buttons.
            Assert.Contains("button: [Subscribe]\n  label: [Skip registration]\n  " + refused, ios[4]);
            // Skip registration leaves the refusal on screen.
            Assert.Contains(refused, ios[5]);
            // Close returns to the login screen with its Restore Purchase link.
            Assert.Contains("label: [Restore Purchase]", ios[6]);
            // Under "store", no screen on either platform offers the drawer's menu button.
            Assert.DoesNotContain("[menu]", string.Concat(ios) + string.Concat(android));
        }
    }
}
