/*
 * Builds the publisher footer shown with the app: a name with the iTunes and Android ids, a
 * donation message, Terms, Privacy and Donate buttons, and a logout entry.
 */
using System;

using NordaLix;
using NordaLix.Api.iTunes;
using NordaLix.Utils;

using Xamarin.Forms;

// We will print this out at the bottom of every iTunes podcast page
namespace Pritario {
	public class PritarioPublisher: AppPublisher {
		public static string ITUNES = "YOUR_ITUNES_PUBLISHER_ID";
		public static string ANDROID = "Pritario";

		public PritarioPublisher () : base("Pritario®", ITUNES, ANDROID) {
			Body = "Pritario® is a 501c3 non-profit. We are only able to make a difference because of your generous support. DONATE TODAY!";
			Excerpt = "More apps from Pritario®:";
			// Uses the site's own terms page only when NordaLix has no TermsUrl; the Privacy
			// button below works the same way.
			AddButton ("Terms", StringUtils.Blank (NordaLix.NordaLix.TermsUrl) ? "https://www.pritario.example/terms-of-use" : NordaLix.NordaLix.TermsUrl);
			AddButton ("Privacy", StringUtils.Blank (NordaLix.NordaLix.PrivacyUrl) ? "https://www.pritario.example/privacy-policy" : NordaLix.NordaLix.PrivacyUrl);
            // The app name is escaped with Uri.EscapeDataString before it becomes the utm_source
            // value in the fragment.
            AddButton("Donate", "https://www.pritario.example/donate#utm_source=" + Uri.EscapeDataString(NordaLix.NordaLix.Name));
            AddLogout();
		}
	}
}
