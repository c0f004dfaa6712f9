using System.Text.RegularExpressions;

namespace NordaLix.Utils
{
    public static class RegexUtils
    {
        public static string StripWhiteSpace(string text)
        {
            return text == null ? "" : Regex.Replace(text, @"\s+", "");
        }

        /// <summary>
        /// Wraps bare http(s) URLs in anchors. Anchors and other tags are kept as they are, and
        /// trailing punctuation stays outside the link: "see http://a.b/c." links "http://a.b/c".
        /// </summary>
        public static string Autohyperlink(string text)
        {
            return Regex.Replace(text, @"(<a\b.*?</a>|<[^>]*>)|(https?://[^\s<>""]*[^\s<>"".,;:!?)])",
                m => m.Groups[1].Success ? m.Value : "<a href=\"" + m.Value + "\">" + m.Value + "</a>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }
    }
}
