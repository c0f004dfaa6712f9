/*
 * Treats a response from the iTunes web API as an Item. SetField collects query parameters, GetUrl
 * joins them onto ITUNES_URL and Path, and LoadDataImplementation fetches and parses that URL and
 * hands the object to SetJson. SetJson stores the response as Raw and, when FirstIsItem is set,
 * fills this item's own properties from the first result. Each remaining result becomes a child
 * iTunesItem, wrapped as a one-result response by Wrap. Such a child sets its Path and id field so
 * that a reload looks up only its own entry.
 */
using System.Collections.Generic;
using NordaLix.Utils;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace NordaLix.Api.iTunes
{
    public class iTunesItem : Item
    {
        public static string ITUNES_PREFIX = "itunes";

        public string Path { get; set; }
        /// <summary>
        /// When true, results[0] describes this item and is not added as a child; when false, every
        /// result becomes a child. Only the JObject constructor sets it.
        /// </summary>
        public bool FirstIsItem { get; set; }

        /// <summary>
        /// Query parameters for GetUrl; a key is present only while it has a non-null value.
        /// </summary>
        protected Dictionary<string, string> fields = new Dictionary<string, string>();

        public iTunesItem(JObject json) : base(null, ITUNES_PREFIX, null)
        {
            // Must be set before SetJson, or the first result would become a child instead of
            // filling this item.
            this.FirstIsItem = true;
            this.SetJson(json);
            // It reloads itself by a lookup of its own id.
            this.Path = iTunes.LOOKUP;
            // Must follow SetJson, which is where Id is read from the first result.
            this.SetField(iTunes.FIELD_ID, Id);
        }

        /// <summary>
        /// Path stays null here, and string concatenation turns it into an empty segment in GetUrl.
        /// </summary>
        public iTunesItem(string suffix) : base(null, ITUNES_PREFIX, suffix)
        {
        }

        public iTunesItem(string id, string suffix) : base(id, ITUNES_PREFIX, suffix)
        {
            this.Path = suffix;
        }

        public void SetField(string key, string value)
        {
            // A null value clears the parameter, so SetSortRecent(false) drops the sort field
            // entirely rather than sending an empty one.
            if (value != null)
                this.fields[key] = value;
            else if (this.fields.ContainsKey(key))
                this.fields.Remove(key);
        }

        public void SetLimit(long value)
        {
            // A limit of 25 becomes the string "25".
            SetField(iTunes.FIELD_LIMIT, "" + value);
        }

        public void SetSortRecent(bool value)
        {
            SetField(iTunes.FIELD_SORT, value ? iTunes.VALUE_RECENT : null);
        }

        public string GetUrl()
        {
            return iTunes.ITUNES_URL + "/" + Path + NetUtils.EncodeParams(fields);
        }

        /// <summary>
        /// Children are created in SetJson, not here.
        /// </summary>
        public override async Task<List<Item>> GetNextChildrenImplementation()
        {
            return null;
        }

        protected async Task<JObject> LoadiTunesData(string url)
        {
            string json = await NetUtils.GetString(url);
            // The top-level JSON must be an object; a top-level array makes this cast throw
            // InvalidCastException.
            return (JObject) JsonConvert.DeserializeObject(json);
        }

        public override async Task<bool> LoadDataImplementation()
        {
            JObject json = await LoadiTunesData(GetUrl());
            SetJson(json);
            return true;
        }

        public JObject Wrap(JObject json)
        {
            JObject o = new JObject();
            // The count is fixed at 1 to match the single result placed in the array below.
            o.Add(iTunes.JSON_RESULTCOUNT, 1);
            JArray results = new JArray();
            results.Add(json);
            o.Add(iTunes.JSON_RESULTS, results);
            return o;
        }

        public string GetKind()
        {
            // Gives "" when FirstIsItem is false, and null when the first result has no kind.
            return FirstIsItem ? JsonUtils.GetString(GetFirst(), iTunes.JSON_KIND) : "";
        }

        public void SetJson(JObject json)
        {
            Raw = json;

            if (FirstIsItem)
            {
                JObject jsonFirst = GetFirst();
                if (jsonFirst != null)
                {
                    string wrapper = JsonUtils.GetString(jsonFirst, iTunes.JSON_WRAPPERTYPE);
                    // An artist result sets only Id, Link, Title and Suffix; body, owner and
                    // artwork are left unchanged.
                    if (iTunes.VALUE_ARTIST == wrapper)
                    {
                        Id = JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTISTID);
                        Link = iTunes.AffiliateLink(
                            JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTISTLINKURL));
                        Title = JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTISTNAME);
                        Suffix = wrapper;
                    }
                    else
                    {
                        Id = JsonUtils.GetString(jsonFirst, iTunes.JSON_TRACKID);
                        Link = iTunes.AffiliateLink(
                            JsonUtils.GetString(jsonFirst, iTunes.JSON_TRACKVIEWURL));
                        Title = JsonUtils.GetString(jsonFirst, iTunes.JSON_TRACKNAME);
                        Body = JsonUtils.GetString(jsonFirst, iTunes.JSON_DESCRIPTION);
                        Owner = new OwnerItem(JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTISTID))
                        {
                            Title = JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTISTNAME)
                        };
                        Icon = JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTWORKURL512);
                        Image = JsonUtils.GetString(jsonFirst, iTunes.JSON_ARTWORKURL512);
                        // Suffix comes from kind when there is no wrapperType, from collectionType
                        // for collections, and is the wrapperType itself otherwise.
                        if (StringUtils.Blank(wrapper))
                            Suffix = JsonUtils.GetString(jsonFirst, iTunes.JSON_KIND);
                        else if (iTunes.VALUE_COLLECTION == wrapper)
                            Suffix = JsonUtils.GetString(jsonFirst, iTunes.JSON_COLLECTIONTYPE);
                        else
                            Suffix = wrapper;
                    }
                }
            }

            JArray array = GetArray();
            bool firstItem = true;
            foreach (JToken child in array)
            {
                // With FirstIsItem set, a response of 3 results yields 2 children; without it, 3.
                if (!FirstIsItem || !firstItem)
                    this.AddChild(new iTunesItem(Wrap((JObject) child)));
                firstItem = false;
            }
        }

        public JObject GetJson()
        {
            return (JObject) Raw;
        }

        public JArray GetArray()
        {
            JObject o = GetJson();
            // The cast throws if results exists but is not an array.
            return o == null ? null : (JArray) o.GetValue(iTunes.JSON_RESULTS);
        }

        public JObject GetFirst()
        {
            JArray array = GetArray();
            return array == null || array.Count == 0 ? null : (JObject) array[0];
        }

        /// <summary>
        /// Reads the key from the first result only; gives null before any data is loaded, or when
        /// the key is missing or is not a scalar.
        /// </summary>
        public override object GetMeta(string key)
        {
            if (Raw != null)
            {
                JObject first = GetFirst();
                return JsonUtils.GetValue(first, key);
            }

            return null;
        }
    }
}
