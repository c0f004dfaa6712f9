/*
 * Holds app-wide settings and helpers for a review app built on NordaLix with a WordPress backend:
 * category ids, colors, meta keys, service keys and image names. Its static constructor registers
 * the custom review page, content and cell renderers with NordaLix. This happens once, before any
 * member is first used. The review renderers call IsReview to claim posts, then GetQuality and
 * GetAcceptability to build their rows, which read post meta through StarImage and Image. RentBuy,
 * Fandango, CJ and Amazon turn a post's meta into a purchase or rental link.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using NordaLix;
using NordaLix.UI;
using NordaLix.Api;
using NordaLix.Api.iTunes;
using NordaLix.Api.Wordpress;
using NordaLix.Utils;

// Some static functions and variables for your app
namespace Pritario {
	public static class Pritario {
		// Initial values
		public static long MOVIES = 195;
		public static long INTHEATERS = 5;
		public static long NEWDVD = 7;
		public static long NETFLIX = 957;
		public static long TVMOVIES = 33;
		public static long TVSHOWS = 961;
		public static long ARTICLES = 3;
		public static long TOP10CAT = 196;

		// Top10 categories
		public static long TOP10GENRE = 1000;
		public static long TOP10YEAR = 1001;
		public static long TOP10THEME = 1002;
		public static long TOP10HOLIDAY = 1003;

		// Categories to exclude since we don't want them as favorites for search filters
		public static string TV = "tv";
		public static string TOP10 = "top10";
		/// <summary>
		/// Filled from the category ids above when the class initializes; longs are copied, so
		/// assigning MOVIES or the others later does not change these lists.
		/// </summary>
		public static List<long> REVIEWCATEGORIES = new List<long>() {MOVIES, TVMOVIES, TVSHOWS};
		public static List<long> SEARCHCATEGORIES = new List<long>() {MOVIES, TVMOVIES, TVSHOWS, ARTICLES};

		// Custom colors
		public static Color LIGHT_BLUE = Color.FromHex ("#3498db");
		public static Color DARK_BLUE = Color.FromHex ("#174363");
		public static Color YELLOW = Color.FromHex ("#ecb830");
		public static Color RED = Color.FromHex ("#a11b0c");
		public static Color CONTENT_GREEN = Color.FromHex ("#26A65B");
		public static Color CONTENT_YELLOW = Color.FromHex ("#f1c40f");
		public static Color CONTENT_AMBER = Color.FromHex ("#e67e22");
		public static Color CONTENT_RED = Color.FromHex ("#c0392b");

		// Custom meta tags
		public static string HEADLINE = "Headline";
		public static string SUMMARY = "Summary";
		public static string CONTENT = "Content";
		public static string INBRIEF = "InBrief";
		public static string YOUTUBE = "youtube";
		public static string SOUNDCLOUD = "soundcloud";
		public static string FACEBOOK = "facebook";
		public static string QUALITY = "Quality";
		public static string ACCEPTABILITY = "Acceptability";
		public static string LANGUAGE = "Content_L";
		public static string VIOLENCE = "Content_V";
		public static string SEX = "Content_S";
		public static string NUDITY = "Content_N";
		public static string FANDANGO = "pritario_rentals_fandango";
		public static string ITUNES = "pritario_rentals_itunes";
		public static string PRIME = "pritario_rentals_prime";
		public static string RENTAL_NETFLIX = "pritario_rentals_netflix";
		public static string RENTAL_YOUTUBE = "pritario_rentals_youtube";
		public static string PUREFLIX = "pritario_rentals_pureflix";
		public static string DVD = "pritario_rentals_dvd";
		public static string GOOGLE = "pritario_rentals_google";
		public static string PREMIERE = "pritario_rentals_premiere";
		/// <summary>
		/// RentBuy checks these keys in this order, so the first non-blank entry wins; FANDANGO and
		/// ITUNES are handled before this list is reached.
		/// </summary>
		public static string[] NONITUNES = new string[] { PRIME, RENTAL_NETFLIX, RENTAL_YOUTUBE, PUREFLIX, DVD, GOOGLE };
		public static string NONE = "No";
		/// <summary>
		/// Four colors matching CONTENT_TYPES in count and order: the first is green, the other
		/// three red.
		/// </summary>
		public static Color[] CONTENT_COLORS = new Color[] { CONTENT_GREEN, CONTENT_RED, CONTENT_RED, CONTENT_RED };
		public static string[] CONTENT_TYPES = new string[] { LANGUAGE, VIOLENCE, SEX, NUDITY };

		// Youtube channels
		public static string CHANNEL = "YOUR_YOUTUBE_CHANNEL_ID";
		public static string REVIEWS = "YOUR_REVIEWS_PLAYLIST_ID";
		public static string INTERVIEWS = "YOUR_INTERVIEWS_PLAYLIST_ID";
		public static string NOWNEWS = "YOUR_NOWNEWS_PLAYLIST_ID";

		// Custom star ratios since our eyes see smaller
		public static double STARRATIO = 4;
		/// <summary>
		/// Keys are star strings with spaces removed, the form StarImage looks them up in; five or
		/// more stars, or any other text, has no key.
		/// </summary>
		public static Dictionary<string, string> STARS =
			new Dictionary<string, string>() { {"****", "4stars.png"}, {"***", "3stars.png"}, {"**", "2stars.png"}, {"*", "1stars.png"}, {"", "0stars.png"} };

		// Custom content headings to make things easier to read
		public static List<List<string>> CONTENT_HEADINGS =
			new List<List<string>>() {
			  new List<string>{"Dominant Worldview and Other Worldview Content/Elements", "Worldview"},
			  new List<string>{"Foul Language", "Language"},
			  new List<string>{"Smoking and/or Drug Use and Abuse", "Drug Use"},
			  new List<string>{"Violence"},
			  new List<string>{"Sex"},
			  new List<string>{"Nudity"},
			  new List<string>{"Alcohol Use"},
			  new List<string>{"Other Content"},
			  new List<string>{"Miscellaneous Immoality"}
		  };

		// Website
		public static string WEBSITE = "https://www.pritario.example";
		/// <summary>
		/// Static fields initialize in textual order, so ASSEMBLY must stay above IMAGEPREFIX and
		/// WEBSITE above Site, or they would be read while still null.
		/// </summary>
		public static string ASSEMBLY = System.Reflection.Assembly.GetExecutingAssembly ().GetName ().Name;
		/// <summary>
		/// Embedded resource prefix; for an assembly named Pritario this is "Pritario.Images.", so
		/// Image("3stars.png") asks for "Pritario.Images.3stars.png".
		/// </summary>
		public static string IMAGEPREFIX = ASSEMBLY + ".Images.";

		// Wordpress site that your app uses as a backend
		public static Wordpress Site = new Wordpress (WEBSITE);

		// Affiliates
		public static string COMMISSION_JUNCTION = "YOUR_CJ_PUBLISHER_ID";
		public static string PERFORMANCE_HORIZON = "YOUR_PERFORMANCE_HORIZON_ID";
		public static string AMAZON_AFFILIATE = "YOUR_AMAZON_AFFILIATE_TAG";

		// Our keys
		public static string SOUNDCLOUD_KEY = "YOUR_SOUNDCLOUD_CLIENT_ID";
		public static string SOUNDCLOUD_USERNAME = "pritario";
		public static string SOUNDCLOUD_USERID = "YOUR_SOUNDCLOUD_USER_ID";
		public static string SOUNDCLOUD_RSS = "http://feeds.soundcloud.com/users/soundcloud:users:YOUR_SOUNDCLOUD_USER_ID/sounds.rss";

		/// <summary>
		/// Runs once, after every field initializer above and before the first member access, so
		/// the renderers are registered before any page can be built.
		/// </summary>
		static Pritario () {
			// Init NordaLix
			NordaLix.NordaLix.AddAssembly (System.Reflection.Assembly.GetExecutingAssembly ());

			// Add in our custom page and item renderers
			NordaLix.NordaLix.AddPageRenderer (new ReviewPageRenderer ());
			NordaLix.NordaLix.AddContentRenderer (new ReviewRenderer ());
			NordaLix.NordaLix.AddCellRenderer (new ReviewCellRenderer ());
		}

		// Get stars image for rating number.
		public static ImageSource StarImage (string rating) {
			// A null rating shows the placeholder pixel instead of a star image.
			if (rating == null) {
				return Resources.GetPixel ();
			}

			// Spaces are removed everywhere and other edge whitespace trimmed, so " * * * "
			// becomes "***" and maps to 3stars.png; unknown strings fall back to the pixel.
			rating = rating.Replace (" ", "").Trim ();
			if (STARS.ContainsKey (rating)) {
				return Image (STARS [rating]);
			}
			return Resources.GetPixel ();
		}

		// Get image from Images folder.
		public static ImageSource Image (string file) {
			return NordaLix.NordaLix.GetImage (IMAGEPREFIX + file);
		}

		// Does post have a review category?
		public static bool IsReview (WordpressPost post) {
			// Posts whose data is not loaded are never reviews; otherwise one category of the post
			// matching one entry of REVIEWCATEGORIES is enough.
			if (post.DataLoaded) {
				foreach (long i in post.GetCategories()) {
					foreach (long j in REVIEWCATEGORIES) {
						if (i == j) {
							return true;
						}
					}
				}
			}
			return false;
		}

		// Get the meta quality as a view
		public static View GetQuality (WordpressPost post) {
			// Raw star text from meta, handed to StarImage, which copes with null and unknown
			// values.
			string quality = (string)post.GetMeta (QUALITY);
			int height = 18;
			var layout =
				new StackLayout {
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.Start,
					BackgroundColor = Color.Transparent,
					Orientation = StackOrientation.Horizontal
				};
			layout.Children.Add (
				new Label {
					Text = "Quality:  "
				}
			);
			// The image is 18 high and 18 * STARRATIO = 72 wide, a 4:1 strip for the star picture.
			layout.Children.Add (
				new Image {
					HeightRequest = height,
					WidthRequest = height * STARRATIO,
					Source = Pritario.StarImage (quality), // Get a star image
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
				}
			);
			return layout;
		}

		// Get the acceptability of a movie as a view
		public static View GetAcceptability (WordpressPost post) {
			var layout =
				new StackLayout {
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.Start,
					BackgroundColor = Color.Transparent,
					Orientation = StackOrientation.Horizontal
				};
			layout.Children.Add (
				new Label {
					Text = "Content: "
				}
			);
			// Shows the acceptability meta value as-is in bold yellow; Acceptable reads the same
			// value to decide whether RentBuy offers a link.
			layout.Children.Add (
				new Label {
					Text = (string)post.GetMeta (ACCEPTABILITY),
					TextColor = YELLOW,
					FontAttributes = FontAttributes.Bold,
				}
			);
			return layout;
		}

		// Returns true if the content column only says, "No"
		public static bool NoContent (string content) {
			// Matches "No" at the start followed only by non-word characters, ignoring case: "No."
			// and "no!!" match, "None" and "Noviolence" do not.
			return System.Text.RegularExpressions.Regex.IsMatch (content, "^" + NONE + "\\W*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		// Get a score for how much content is in a category
		public static int ContentScore (string content) {
			// Returns 0 when only "No" is written, the text length otherwise (e.g. "Mild" scores
			// 4), and -1 when blank, keeping empty distinct from none.
			content = RegexUtils.StripWhiteSpace (content).ToLower ();
			if (NoContent (content)) {
				return 0;
			}
			if (!StringUtils.Blank (content)) {
				return content.Length;
			}
			return -1;
		}
			
		// Returns a string for a buy/rent link
		// Change as necessary
		public static string RentBuy (WordpressPost post) {
			HashMap<string, object> meta = post.Meta;
			// Posts whose acceptability is "-4" or "-3" get no link and fall through to the empty
			// string.
			if (Acceptable (meta)) {
				// Posts in the INTHEATERS category prefer a stored fandango link and otherwise get
				// a search link built from the title.
				if (InTheaters(post)) {
					string fandango = (string)meta.Get (FANDANGO);
					if (!StringUtils.Blank (fandango)) {
						return fandango;
					}
					return Fandango (post.Title);
				} else {
					// The iTunes link is used only on iOS; on other platforms, or when it is
					// blank, the NONITUNES keys are tried in order.
					if (Device.RuntimePlatform == Device.iOS && !StringUtils.Blank ((string)meta.Get (ITUNES))) {
						return iTunes.AffiliateLink ((string)meta.Get (ITUNES));
					}
					foreach (string i in NONITUNES) {
						if (!StringUtils.Blank ((string)meta.Get (i))) {
							// PRIME and DVD links get the Amazon tag, PUREFLIX links are wrapped
							// by CJ, and the rest are returned unchanged; with only DVD and GOOGLE
							// set, DVD wins because it comes first.
							if (i == PRIME || i == DVD) {
								return Amazon ((string)meta.Get (i));
							} else if (i == PUREFLIX) {
								return CJ ((string)meta.Get (i));
							} else {
								return (string)meta.Get (i);
							}
						}
					}
				}
			}
			// Empty string, never null, when no rule produced a link.
			return "";
		}

		/// <summary>
		/// The title is encoded as the q parameter of the search URL, and the whole URL is then
		/// wrapped by CJ.
		/// </summary>
		public static string Fandango (string title) {
			return CJ("https://www.fandango.com/search?amid=&mid=&ccode=&searchby=keyword&a=&srce=&dte=0&wss=CJAFFILIATE&q=" + NetUtils.EncodeParam(title) + "&x=0&y=0");
		}

		public static bool InTheaters (WordpressPost post) {
			return post.IsCategory (INTHEATERS);
		}

		public static bool IsTop10 (WordpressPost post) {
			// Compares PostType with "top10" exactly, case included.
			return post.PostType.Equals (TOP10);
		}

		public static bool IsArticle (WordpressPost post) {
			// Anything that is neither a review nor a top-10 post counts as an article, including
			// posts whose data is not loaded, since IsReview is then false.
			return !IsReview (post) && !IsTop10 (post);
		}

		public static bool Acceptable (Wordpress site) {
			return Acceptable (site.Meta);
		}

		public static bool Acceptable (HashMap<string, object> meta) {
			string acceptability = (string)meta.Get (ACCEPTABILITY);
			// Compared as strings, so only the exact texts "-4" and "-3" block; any other value,
			// null included, counts as acceptable.
			return acceptability != "-4" && acceptability != "-3";
		}
			
		// Return CJ affiliate link given url. You need to have CJ in your host whitelist and to
		// sign up to affiliate here http://www.anrdoezrs.net/links/{{CJ}}/type/dlg/{{URL}}
		public static string CJ (string url) {
			// The target URL is appended as-is after the publisher id, without encoding.
			return "http://www.anrdoezrs.net/links/" + COMMISSION_JUNCTION + "/type/dlg/" + url;
		}

		// Adds an affiliate id to the end of an Amazon URL
		public static string Amazon (string url) {
			// Passes the URL to NetUtils.AddParam with the tag parameter set to AMAZON_AFFILIATE.
			return NetUtils.AddParam (url, "tag", AMAZON_AFFILIATE);
		}

	}
}
