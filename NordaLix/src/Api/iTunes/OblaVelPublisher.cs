/*
 * Sets up a fixed publisher with its ids and four link buttons, adding Logout last so it only
 * appears when signed in.
 */
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.Api.iTunes
{
    public class OblaVelPublisher : AppPublisher
    {
        public static string ITUNES = "1432564220";
        public static string ANDROID = "OblaVel";

        public OblaVelPublisher() : base(
            "OblaVel", ITUNES, ANDROID)
        {
            AddButton("Website", "http://www.oblavel.com");
            AddButton("Support", "http://support.oblavel.com");
            // Blank accepts only null or "", so a configured URL of spaces is used as it is.
            AddButton("Terms", StringUtils.Blank(NordaLix.TermsUrl) ? 
                "http://www.oblavel.com/terms/" : NordaLix.TermsUrl);
            AddButton("Privacy", StringUtils.Blank(NordaLix.PrivacyUrl) ? 
                "http://www.oblavel.com/privacy/" : NordaLix.PrivacyUrl);
            AddLogout();
        }
    }
}
