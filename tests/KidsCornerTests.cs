using Xunit;

namespace Tests
{
    public class KidsCornerTests
    {
        [Fact]
        public void StartsOnTheLoginPageOnAndroidAndOnTheTabsOniOS()
        {
            string android = Host.Run("KidsCorner", "Android")[0];
            Assert.Contains("entry Email:", android);
            Assert.Contains("button: [Login]", android);
            Assert.Contains("[Signup →]", android);
            Assert.Contains("[Terms of Service]", android);
            Assert.Contains("[Privacy Policy]", android);
            Assert.Contains("KidsCorner.Images.kidzcorner_logo.png", android);

            string ios = Host.Run("KidsCorner", "iOS")[0];
            Assert.Contains("tabs: [TV Shows]* [Movies] [New] [Search] [Parents]", ios);
        }
    }
}
