/*
 * Small HTTP helpers: query strings are built with percent-encoding and read back into
 * dictionaries, and GET requests go through one static HttpClient shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NordaLix.Utils
{
    public static class NetUtils
    {
        public static string METHOD_GET = "GET";
        public static string METHOD_POST = "POST";
        public static string METHOD_PUT = "PUT";
        public static string METHOD_DELETE = "DELETE";

        /// <summary>
        /// A single client serves the app's lifetime, and GetString sends every request through it.
        /// </summary>
        static HttpClient Client = new HttpClient();

        public static string EncodeParam(string value)
        {
            // Uri.EscapeDataString encodes spaces as %20 and reserved characters such as & and =,
            // so a value cannot split the query.
            return Uri.EscapeDataString(value);
        }

        /// <summary>
        /// A query string to append to a path: {a: 1, b: "x y"} gives "?a=1&amp;b=x%20y", no fields give "".
        /// </summary>
        public static string EncodeParams<T>(Dictionary<string, T> fields)
        {
            if (fields.Count == 0) return "";
            // Values are turned into text by concatenation, so a null value becomes empty: {a:
            // null} gives "?a=".
            return "?" + string.Join("&", fields.Select(f => EncodeParam(f.Key) + "=" + EncodeParam(f.Value + "")));
        }

        /// <summary>
        /// The query of a URL as a dictionary: "vimeo://project?id=5" gives {id: "5"}.
        /// </summary>
        public static Dictionary<string, string> DecodeParams(string url)
        {
            var result = new Dictionary<string, string>();
            int query = url.IndexOf('?');
            if (query < 0) return result;
            // Empty pieces from "&&" are dropped, a piece without '=' maps to "", and a repeated
            // key keeps its last value: "?a=1&a=2&b" gives {a: "2", b: ""}.
            foreach (string pair in url.Substring(query + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The split happens at the first '=' only, so "x=a=b" gives x mapped to "a=b".
                string[] parts = pair.Split(new[] { '=' }, 2);
                result[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : "";
            }
            return result;
        }

        static string Decode(string value)
        {
            // A '+' is read as a space before unescaping, as form encoding writes it, while "%2B"
            // still gives '+'.
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        public static string AddParam(string url, string key, string value)
        {
            // Uses '&' when the URL already has a query: AddParam("a?x=1", "y", "2") gives
            // "a?x=1&y=2".
            return url + (url.Contains("?") ? "&" : "?") + EncodeParam(key) + "=" + EncodeParam(value);
        }

        public static async Task<string> GetString(string url)
        {
            // GetStringAsync throws HttpRequestException for a non-success status, and the
            // exception reaches the caller.
            return await Client.GetStringAsync(url);
        }
    }
}
