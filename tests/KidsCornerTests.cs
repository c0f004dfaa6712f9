using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NordaLix.Api.Wordpress;
using Xunit;

namespace Tests
{
    public class KidsCornerTests
    {
        const string Tabs = "tabs: [TV Shows]* [Movies] [New] [Search] [Parents]";

        static int Cells(string screen) => screen.Split('\n').Count(l => l.Trim() == "cell:");

        static string[] LoggedIn(string platform, params string[] commands) =>
            Host.Run("KidsCorner", platform, new[] { "type Email parent@example.com", "type Password lantern-42", "tap Login" }.Concat(commands).ToArray()).Skip(3).ToArray();

        [Fact]
        public void StartsOnTheLoginPageOnAndroidAndOnTheTabsOniOS()
        {
            string android = Host.Run("KidsCorner", "Android")[0];
            Assert.Contains("KidsCorner.Images.kidzcorner_logo.png", android);
            Assert.Contains("entry Email:", android);
            Assert.Contains("entry Password:", android);
            Assert.Contains("button: [Login]", android);
            Assert.Contains("[Signup →]", android);
            Assert.Contains("[Terms of Service]", android);
            Assert.Contains("[Privacy Policy]", android);

            Assert.Contains(Tabs, Host.Run("KidsCorner", "iOS")[0]);
        }

        [Fact]
        public void SignsUpAfterCheckingTheEmailThePasswordAndExistingAccounts()
        {
            var screens = Host.Run("KidsCorner", "Android", "tap Signup", "type Email not-an-email", "tap Sign Up",
                "type Email new.kid@example.com", "type Password short", "tap Sign Up",
                "type Email parent@example.com", "type Password longenough1", "tap Sign Up",
                "type Email new.kid@example.com", "tap Sign Up");
            Assert.Contains("== Sign Up ==", screens[1]);
            Assert.Contains("Please enter a valid email address.", screens[3]);
            Assert.Contains("Please enter a password of at least 8 characters.", screens[6]);
            Assert.Contains("Email already exists.", screens[9]);
            Assert.Contains(Tabs, screens[11]);
        }

        [Fact]
        public void LogsInWithTheSiteAndRemembersTheSessionAfterARestart()
        {
            string properties = Path.GetTempFileName();
            var screens = Host.RunWith("KidsCorner", new[] { "Android", properties }, "tap Login", "type Email parent@example.com", "tap Login",
                "type Password wrong", "tap Login", "type Password lantern-42", "tap Login");
            Assert.Contains("Please enter email.", screens[1]);
            Assert.Contains("Please enter password.", screens[3]);
            Assert.Contains("label: The password you entered for parent@example.com is incorrect.", screens[5]);
            Assert.Contains(Tabs, screens[7]);

            Assert.Contains(Tabs, Host.RunWith("KidsCorner", new[] { "Android", properties })[0]);
        }

        [Fact]
        public void LogsOutFromParentsToAnEmptyLoginPage()
        {
            var screens = LoggedIn("Android", "tap Parents", "tap Logout");
            Assert.Contains("button: [Logout]", screens[1]);
            Assert.Contains("button: [Login]", screens[2]);
            Assert.Contains("entry Email: \n", screens[2]);
            Assert.DoesNotContain("tabs:", screens[2]);
        }

        [Fact]
        public void TVShowsListsTheGenreTreeWithoutEmptyGenres()
        {
            var screens = Host.Run("KidsCorner", "iOS", "tap Cartoons", "tap Classic Cartoons");
            Assert.Contains("label: Cartoons", screens[0]);
            Assert.Contains("label: Nature and Science", screens[0]);
            Assert.DoesNotContain("Puppet Shows", screens[0]);
            Assert.Contains("label: Animal Cartoons", screens[1]);
            Assert.Contains("label: Classic Cartoons", screens[1]);
            Assert.Contains("label: Sketchy the Squirrel: Acorn Trouble", screens[2]);
        }

        [Fact]
        public void MoviesAndNewPageOnScrollAndReloadOnRefresh()
        {
            var screens = Host.Run("KidsCorner", "iOS", "tap Movies", "scroll", "scroll", "refresh", "tap New");
            Assert.Contains("label: A gentle film about great pancake race.", screens[1]);
            Assert.Equal(20, Cells(screens[1]));
            Assert.Equal(21, Cells(screens[2]));
            Assert.Equal(21, Cells(screens[3]));
            Assert.Equal(20, Cells(screens[4]));
            Assert.Contains("label: The Lighthouse Pup\n      label: Movies", screens[5]);
            Assert.Contains("label: Animal Cartoons", screens[5]);
        }

        [Fact]
        public void SearchListsMatchingVideosAndEmptiesTheListWhenNothingMatches()
        {
            var screens = Host.Run("KidsCorner", "iOS", "tap Search", "search pancake", "search zzzz");
            Assert.Equal(0, Cells(screens[1]));
            Assert.Contains("label: The Great Pancake Race", screens[2]);
            Assert.Equal(1, Cells(screens[2]));
            Assert.Equal(0, Cells(screens[3]));
        }

        [Fact]
        public void OpensAVideoWithItsEmbedTitleAndBody()
        {
            var android = LoggedIn("Android", "tap Movies", "tap The Great Pancake Race");
            Assert.Contains("== The Great Pancake Race ==", android[2]);
            Assert.Matches(@"web: html \(\d+ chars\)", android[2]);
            Assert.Contains("is an invented movie for the stand-in KidsCorner site.", android[2]);

            var ios = Host.Run("KidsCorner", "iOS", "tap Movies", "tap The Great Pancake Race");
            Assert.Contains("web: https://www.youtube.com/embed/", ios[2]);
        }

        [Fact]
        public void ParentsOpensItsLinksAndThePublishersStoreLinks()
        {
            var android = LoggedIn("Android", "tap Parents", "tap Terms", "tap Privacy", "tap Donate", "tap Family Corner");
            Assert.Contains("open " + Host.Server.Url + "/pages/terms-of-service/", android[2]);
            Assert.Contains("open " + Host.Server.Url + "/pages/privacy-policy/", android[3]);
            Assert.Contains("open https://www.pritario.example/donate#utm_source=KidsCorner", android[4]);
            Assert.Contains("open https://play.google.com/store/apps/details?id=com.pritario.familycorner", android[5]);

            var ios = Host.Run("KidsCorner", "iOS", "tap Parents", "tap Family Corner");
            Assert.DoesNotContain("[Logout]", ios[1]);
            Assert.Contains("open https://apps.apple.com/us/app/family-corner/id1555000202", ios[2]);
        }

        [Fact]
        public void PausesTheShownVideoWhenTheAppSleepsAndResumesItWhenItWakes()
        {
            var android = LoggedIn("Android", "tap Movies", "tap Robo Garden", "sleep", "resume");
            Assert.StartsWith("android webview: paused\n", android[3]);
            Assert.StartsWith("android webview: resumed\n", android[4]);

            var ios = Host.Run("KidsCorner", "iOS", "tap Movies", "tap Robo Garden", "sleep", "resume");
            Assert.StartsWith("tabs:", ios[3]);
            Assert.StartsWith("tabs:", ios[4]);
        }
    }

    [Collection("Phone")]
    public class KidsCornerInProcessTests
    {
        [Fact]
        public async Task AuthenticateKeepsTheSessionOfALoginAndRefusesAForgedOne()
        {
            Host.Phone("Android");
            var auth = new WordpressAuth(new Wordpress(Host.Server.Url, "kidscorner-demo-key"));
            var user = await auth.Login("parent@example.com", "lantern-42");
            Assert.Equal("Pat Parent", user.Title);
            Assert.Equal(user.Token, (await auth.Authenticate() as WordpressUser).Token);
            await Assert.ThrowsAnyAsync<Exception>(() => WordpressAuth.SaveLogin("<html>Busy</html>"));
            Assert.Equal("Pat Parent", (await auth.IsLoggedIn()).Title);

            await WordpressAuth.SaveLogin("{\"id\":11,\"user_login\":\"parent@example.com\",\"cookie\":\"forged\"}");
            Assert.Null(await auth.Authenticate());
            Assert.Null(await auth.IsLoggedIn());
        }

        /// <summary>A login check that answers last the first time it is asked.</summary>
        class FirstCheckLast : WordpressAuth
        {
            int checks;

            public FirstCheckLast(Wordpress site) : base(site)
            {
            }

            public override async Task<NordaLix.Api.User> IsLoggedIn()
            {
                await Task.Delay(checks++ == 0 ? 300 : 0);
                return await base.IsLoggedIn();
            }
        }

        [Fact]
        public async Task TabsBehindALoginStayTheMainPageWhicheverLoginCheckEndsLast()
        {
            var app = Host.Phone("Android");
            var site = new Wordpress(Host.Server.Url, "kidscorner-demo-key");
            await new WordpressAuth(site).Login("parent@example.com", "lantern-42");
            (NordaLix.NordaLix.App, NordaLix.NordaLix.Auth) = (app, new FirstCheckLast(site));
            try
            {
                var tabs = NordaLix.NordaLix.Tabs(new List<NordaLix.Api.Item> { new NordaLix.Api.StaticItem { Title = "Movies" }, new NordaLix.Api.StaticItem { Title = "New" } });
                await Task.Delay(600);
                Assert.Same(tabs.Page, app.MainPage);
            }
            finally
            {
                (NordaLix.NordaLix.App, NordaLix.NordaLix.Auth) = (null, null);
            }
        }
    }
}
