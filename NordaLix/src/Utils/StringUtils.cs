using System;

namespace NordaLix.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Utility methods for dealing with strings
        /// </summary>
        public static string LeadingZero(int value, int characters)
        {
            // Adds 10^characters and drops the leading 1. Example: 7 with 3 characters gives 1007,
            // which becomes "007". A value with more digits than characters carries into the
            // leading digit.
            return (Math.Pow(10, characters) + value + "").Substring(1);
        }

        /// <summary>
        /// Returns true if the string is null or blank, otherwise false
        /// </summary>
        public static bool Blank(string s)
        {
            // Whitespace-only strings are not treated as blank.
            return s == null || s == "";
        }

        public static string NormaliseLines(string s)
        {
            // The CRLF pair is replaced first, so it becomes one newline instead of two.
            return s.Replace("\r\n", "\n").
                Replace("\r", "\n");
        }

        public static string DoubleLine(string s)
        {
            return NormaliseLines(s).Replace("\n", "\n\n");
        }

        public static string LineFeeds(string s)
        {
            return NormaliseLines(s).Replace("\n", " ");
        }
    }
}
