/*
 * Static helpers over Newtonsoft LINQ JSON. Equal matches a scalar token against a plain value and
 * hands numeric comparison to MathUtils.Equal; Contains, Find and Remove are built on it. The
 * typed getters go through GetValue, which gives null for missing or non-scalar members. ToObject,
 * ToDictionary and ToList call each other to turn a token tree into nested maps, lists and raw
 * values. Each JToken overload casts to JObject, so passing any other kind of token throws
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace NordaLix.Utils
{
    public static class JsonUtils
    {
        /// <summary>
        /// Only JValue tokens can match. Strings compare with Equals, so "1" does not equal 1.
        /// Other values go through MathUtils.Equal, so a stored long 3 equals an int 3 or a double
        /// 3.0.
        /// </summary>
        public static bool Equal(JToken token, object value)
        {
            return token.GetType() == typeof(JValue) &&
                   (((JValue) token).Value.GetType() == typeof(string) &&
                   (((JValue) token).Value).Equals(value) ||
                   ((JValue) token).Value.GetType() != typeof(string) &&
                   MathUtils.Equal(((JValue) token).Value, value));
        }

        public static bool Contains(JArray array, object value)
        {
            foreach (JToken item in array)
                if (Equal(item, value))
                    return true;

            return false;
        }

        /// <summary>
        /// Elements that are not objects are skipped. Returns the first object whose key matches,
        /// or null if none does.
        /// </summary>
        public static JObject Find(JArray array, string key, object value)
        {
            foreach (JToken item in array)
            {
                if (item.GetType() == typeof(JObject))
                {
                    JObject obj = (JObject) item;
                    JToken token = obj.GetValue(key);
                    if (token != null && Equal(token, value))
                        return obj;
                }
            }

            return null;
        }

        public static int Remove(JArray array, object value)
        {
            // Matches are collected first because removing from the JArray while enumerating it
            // would invalidate the enumerator.
            List<JToken> remove = new List<JToken>();
            foreach (JToken item in array)
                if (Equal(item, value))
                    remove.Add(item);

            if (remove.Count > 0)
            {
                foreach (JToken item in remove)
                    array.Remove(item);
                // Gives the number of elements left, so removing 1 from [1,2,1] returns 1. A
                // result of 0 can mean either that nothing matched or that every element was
                // removed.
                return array.Count;
            }

            return 0;
        }

        /// <summary>
        /// Utility methods for getting data from Linq JSON
        /// </summary>
        public static string GetString(JToken json, string key)
        {
            return GetString((JObject) json, key);
        }

        /// <summary>
        /// Converts the scalar with ToString, so the number 42 gives "42". Gives null for a missing
        /// key, an object or array, or JSON null.
        /// </summary>
        public static string GetString(JObject json, string key)
        {
            JToken value = json == null ? null : json.GetValue(key);
            return value == null || value.GetType() != typeof(JValue)
                ? null
                : ((JValue) value).Value?.ToString();
        }

        public static long GetLong(JToken json, string key)
        {
            return GetLong((JObject) json, key);
        }

        public static long GetLong(JObject json, string key)
        {
            // Unboxing needs the stored value to be exactly a long, which is how Json.NET holds
            // integer literals. A missing key or a float such as 2.5 throws.
            return (long) GetValue(json, key);
        }

        public static double GetDouble(JToken json, string key)
        {
            return GetDouble((JObject) json, key);
        }

        public static double GetDouble(JObject json, string key)
        {
            // An integer literal such as 2 is held as long, so this unboxing throws unless the
            // JSON value was written with a fraction or exponent.
            return (double) GetValue(json, key);
        }

        public static bool GetBool(JToken json, string key)
        {
            return GetBool((JObject) json, key);
        }

        public static bool GetBool(JObject json, string key)
        {
            return (bool) GetValue(json, key);
        }

        public static object GetValue(JToken json, string key)
        {
            return GetValue((JObject) json, key);
        }

        public static object GetValue(JObject json, string key)
        {
            JToken value = json == null ? null : json.GetValue(key);
            return value == null || value.GetType() != typeof(JValue)
                ? null
                : ((JValue) value).Value;
        }

        public static JArray GetArray(JToken json, string key)
        {
            return GetArray((JObject) json, key);
        }

        public static JArray GetArray(JObject json, string key)
        {
            // Unlike GetValue, a null json throws here; a missing key or any non-array value gives
            // null.
            JToken value = json.GetValue(key);
            return !(value is JArray) ? null : (JArray) json.GetValue(key);
        }

        public static JObject GetObject(JToken json, string key)
        {
            return GetObject((JObject) json, key);
        }

        public static JObject GetObject(JObject json, string key)
        {
            JToken value = json.GetValue(key);
            return !(value is JObject) ? null : (JObject) json.GetValue(key);
        }

        public static object ToObject(JToken json)
        {
            // Recurses through objects and arrays. Any other token kind, such as a bare JProperty,
            // gives null.
            return json is JObject ? ToDictionary((JObject) json) :
                json is JArray ? ToList((JArray) json) :
                json is JValue ? ((JValue) json).Value : null;
        }

        public static HashMap<string, object> ToDictionary(JObject json)
        {
            HashMap<string, object> h = new HashMap<string, object>();
            foreach (JToken token in json.Children())
            {
                // A JObject's direct children are always JProperty, so this cast holds.
                JProperty p = (JProperty) token;
                h.Add(p.Name, ToObject(p.Value));
            }

            return h;
        }

        public static List<object> ToList(JArray json)
        {
            List<object> list = new List<object>();
            foreach (JToken token in json)
                list.Add(ToObject(token));
            return list;
        }
    }
}
