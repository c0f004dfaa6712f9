/*
 * Each typed Get returns the caller's default when the key is absent and otherwise casts the
 * stored value to the requested type. JSON values, string lists and string dictionaries are
 * written through the string Set as serialised text and deserialised again on read. Every Set and
 * Remove starts a save without awaiting it. The cache methods store a small JSON object holding a
 * write time and a value under a prefixed key, and GetCache returns the value only while it is
 * within the given lifetime.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace NordaLix.Utils
{
    /// <summary>
    /// Typed wrappers over Application.Current.Properties. JSON types, lists and dictionaries are
    /// stored as serialised strings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Time units are counted in seconds. The default cache lifetime is 86400 seconds.
        /// </summary>
        public static long MINUTE = 60;
        public static long HOUR = MINUTE * 60;
        public static long DAY = HOUR * 24;

        /// <summary>
        /// Assigning this static field changes the lifetime used by every later GetCache call that
        /// does not pass one.
        /// </summary>
        public static long Cache = DAY;

        /// <summary>
        /// DATE and VALUE are the property names inside a cache entry object, and CACHE is the
        /// prefix that CacheKey puts before the key.
        /// </summary>
        public static string DATE = "date";
        public static string VALUE = "value";
        public static string CACHE = "cache";

        public static object Get(string key)
        {
            // The cast to object picks the object overload over the string one, so any stored type
            // comes back boxed, and a missing key gives null.
            return Get(key, (object) null);
        }

        public static object Get(string key, object value)
        {
            return !Application.Current.Properties.Keys.Contains(key)
                ? value
                : Application.Current.Properties[key];
        }

        public static void Set(string key, object value)
        {
            // An existing key is overwritten in place and a new key is added, so the same key can
            // be written again and again.
            if (Application.Current.Properties.Keys.Contains(key))
                Application.Current.Properties[key] = value;
            else
                Application.Current.Properties.Add(key, value);
            // The save is not awaited, so a write may not be persisted yet when the caller
            // continues.
            Application.Current.SavePropertiesAsync();
        }


        public static string Get(string key, string value)
        {
            // Casts the stored value directly, so a key stored with another type throws.
            return !Application.Current.Properties.Keys.Contains(key) ?
                value :
                (string) Application.Current.Properties[key];
        }

        public static string GetString(string key)
        {
            // Casting null to string makes the call choose the string overload rather than the
            // object one.
            return Get(key, (string) null);
        }

        public static void Set(string key, string value)
        {
            Set(key, (object) value);
        }

        public static bool Get(string key, bool value)
        {
            return !Application.Current.Properties.Keys.Contains(key) ?
                value :
                (bool) Application.Current.Properties[key];
        }

        public static bool GetBoolean(string key)
        {
            return Get(key, false);
        }

        public static void Set(string key, bool value)
        {
            Set(key, (object) value);
        }

        public static long Get(string key, long value)
        {
            return !Application.Current.Properties.Keys.Contains(key) ?
                value :
                (long) Application.Current.Properties[key];
        }

        public static long GetLong(string key)
        {
            // The L suffix makes the literal a long, so the long overload is chosen and a missing
            // key returns 0.
            return Get(key, 0L);
        }

        public static void Set(string key, long value)
        {
            Set(key, (object) value);
        }

        public static void Remove(string key)
        {
            // The save is still started when the key was not present.
            Application.Current.Properties.Remove(key);
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// JSON Array
        /// </summary>
        public static void Set(string key, JArray value)
        {
            // The serialised text goes through the string Set, so it is stored and saved like any
            // other string.
            Set(key, JsonConvert.SerializeObject(value));
        }

        public static JArray GetArray(string key)
        {
            return Get(key, (JArray) null);
        }

        public static JArray Get(string key, JArray value)
        {
            // The stored value must be a string of JSON text, so a key written through a non-JSON
            // Set overload fails the string cast.
            return (Application.Current.Properties.Keys.Contains(key)) ?
                (JArray) JsonConvert.DeserializeObject(
                    (string) Application.Current.Properties[key]) :
                value;
        }

        public static void Set(string key, JObject value)
        {
            Set(key, JsonConvert.SerializeObject(value));
        }

        public static JObject GetObject(string key)
        {
            return Get(key, (JObject) null);
        }

        public static JObject Get(string key, JObject value)
        {
            return (Application.Current.Properties.Keys.Contains(key)) ?
                (JObject) JsonConvert.DeserializeObject(
                    (string) Application.Current.Properties[key]) :
                value;
        }

        public static void Set(string key, List<string> value)
        {
            Set(key, JsonConvert.SerializeObject(value));
        }

        public static List<string> GetList(string key)
        {
            // A missing key returns a new empty list, not null.
            return Get(key, new List<string>());
        }

        public static List<string> Get(string key, List<string> value)
        {
            // Deserialising with an explicit type returns a typed list directly instead of a
            // JArray.
            return (Application.Current.Properties.Keys.Contains(key)) ?
                (List<string>) JsonConvert.DeserializeObject(
                    (string) Application.Current.Properties[key], typeof(List<string>)) :
                value;
        }

        public static void Set(string key, Dictionary<string, string> value)
        {
            Set(key, JsonConvert.SerializeObject(value));
        }

        public static Dictionary<string, string> GetDict(string key)
        {
            // As with GetList, a missing key returns a new empty dictionary rather than null.
            return Get(key, new Dictionary<string, string>());
        }

        public static Dictionary<string, string> Get(string key,
            Dictionary<string, string> value)
        {
            return (Application.Current.Properties.Keys.Contains(key)) ?
                (Dictionary<string, string>) JsonConvert.DeserializeObject(
                    (string) Application.Current.Properties[key],
                    typeof(Dictionary<string, string>)) :
                value;
        }

        /// <summary>
        /// Stores the value as plain text in the same properties, identical to Set.
        /// </summary>
        public static async Task<string> SetSecure(string key, string value)
        {
            // Nothing is awaited, so this completes synchronously and hands back the key it was
            // given.
            Set(key, value);
            return key;
        }

        public static async Task<string> GetSecure(string key)
        {
            return await GetSecure(key, null);
        }

        public static async Task<string> GetSecure(string key, string value)
        {
            return Get(key, value);
        }

        public static async Task<string> RemoveSecure(string key)
        {
            Remove(key);
            return key;
        }

        public static string CacheKey(string key)
        {
            // Example: key "feed" is stored under "cache_feed", which keeps cache entries apart
            // from plain settings with the same name.
            return Settings.CACHE + "_" + key;
        }

        public static string GetCache(string key)
        {
            return GetCache(key, null);
        }

        public static string GetCache(string key, string initial)
        {
            return GetCache(key, initial, Cache);
        }

        public static string GetCache(string key, long cache)
        {
            return GetCache(key, null, cache);
        }

        /// <summary>
        /// The cache entry is a JSON object holding its write time and value. Example: an entry
        /// written at 1000 with cache 86400 is returned while now is less than 87400.
        /// </summary>
        public static string GetCache(string key, string initial, long cache)
        {
            string cacheKey = CacheKey(key);
            try
            {
                // A missing entry gives a null string, so Parse throws and the catch removes the
                // entry and returns initial.
                string json = GetString(cacheKey);
                JObject cached = JObject.Parse(json);
                // Newtonsoft parses JSON integers as long, so the date written by SetCache unboxes
                // cleanly here.
                long past = JsonUtils.GetLong(cached, DATE);
                string value = JsonUtils.GetString(cached, VALUE);
                long now = DateUtils.TimeStamp();
                // An expired entry is removed and control falls through to return initial, the
                // same as a missing one.
                if (now < past + cache)
                    return value;
                else
                    Remove(cacheKey);
            }
            catch (Exception)
            {
                // RemoveCache swallows its own exceptions, so a failure while clearing a bad entry
                // never escapes GetCache.
                RemoveCache(key);
            }

            return initial;
        }

        public static void RemoveCache(string key)
        {
            try
            {
                Remove(CacheKey(key));
            }
            catch (Exception)
            {
            }
        }

        public static void SetCache(string key, string value)
        {
            // The write time comes from the same clock that GetCache compares against when it
            // checks the lifetime.
            long now = DateUtils.TimeStamp();
            JObject cached = new JObject();
            cached.Add(DATE, new JValue(now));
            cached.Add(VALUE, new JValue(value));
            // The JObject overload stores the entry as serialised text, which is the form GetCache
            // reads back through GetString and JObject.Parse.
            Set(CacheKey(key), cached);
        }
    }
}
