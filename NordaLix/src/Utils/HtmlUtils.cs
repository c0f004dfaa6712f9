using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace NordaLix.Utils
{
    public static class HtmlUtils
    {
        /// <summary>
        /// Markup to plain text that keeps its anchors: breaks and paragraph ends become newlines,
        /// other tags go, entities are decoded. "&lt;p&gt;Tom &amp;amp; Jerry&lt;/p&gt;" gives "Tom &amp; Jerry". Null stays null.
        /// </summary>
        public static string DecodeHtml(string text)
        {
            if (text == null) return null;
            text = Regex.Replace(RemoveBreaks(text), @"<(?!/?a[\s>])[^>]*>", "", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(text).Trim();
        }

        public static string RemoveBreaks(string text)
        {
            return Regex.Replace(text, @"<br\s*/?>|</p>\s*", "\n", RegexOptions.IgnoreCase);
        }

        public static string Iframe(string url)
        {
            return "<iframe src=\"" + url + "\" width=\"100%\" height=\"100%\" frameborder=\"0\" allow=\"autoplay; encrypted-media; fullscreen\" allowfullscreen></iframe>";
        }

        /// <summary>
        /// A full page around the embed, filling the view, on the given background.
        /// </summary>
        public static string Wrap(this string embed, Color background)
        {
            var color = string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})",
                (int)(background.R * 255), (int)(background.G * 255), (int)(background.B * 255), background.A);
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><style>html, body { margin: 0; padding: 0; height: 100%; overflow: hidden; background-color: "
                + color + "; }</style></head><body>" + embed + "</body></html>";
        }
    }
}
