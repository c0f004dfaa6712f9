/*
 * Wraps one Android app record as an Item. It maps the record's JSON onto title, body, icon, store
 * link and a publisher OwnerItem. An app can be built from a JSON object that is already in hand,
 * such as one row of a publisher's results, or from an id alone. In the id case,
 * LoadDataImplementation fetches the record and passes it through SetJson.
 */
using System.Threading.Tasks;
using NordaLix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Diagnostics.Contracts;
using NordaLix.Api.iTunes;

namespace NordaLix.Api.Android
{
  public class AndroidApp : Item
  {
    public AndroidApp(JObject json)
    {
      // The JSON constructor does not chain to the id-taking base constructor, so it sets Prefix
      // and Suffix here before mapping fields.
      Prefix = global::NordaLix.Api.Android.Android.ANDROID_PREFIX;
      Suffix = global::NordaLix.Api.Android.Android.ANDROID_APP;
      SetJson(json);
    }

    public AndroidApp(string id) : base(id, global::NordaLix.Api.Android.Android.ANDROID_PREFIX, global::NordaLix.Api.Android.Android.ANDROID_APP)
    {
    }

    public void SetJson(JObject json)
    {
      Raw = json;
      Id = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.ID);
      Title = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.APP_NAME);
      Body = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.DESCRIPTION);

      // Line breaks are stripped only from a non-blank description; a blank one is kept as
      // returned.
      if (!StringUtils.Blank(Body))
      {
        Body = HtmlUtils.RemoveBreaks(Body);
      }

      // The publisher becomes an OwnerItem keyed by publisher_id, carrying its name and link.
      Owner = new OwnerItem(JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.PUBLISHER_ID))
      {
        Title = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.PUBLISHER_NAME),
        Link = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.PUBLISHER_LINK),
      };

      Icon = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.ICON_URL);
      Link = JsonUtils.GetString(json, global::NordaLix.Api.Android.Android.STORE_URL);
    }


    public override async Task<bool> LoadDataImplementation()
    {
      if (!DataLoaded)
      {
        // The app id is appended after the key parameter, e.g.
        // "...getAndroidApps&_apikey=K&app=123".
        string url = $"{(global::NordaLix.Api.Android.Android.Url)}&app={Id}";

        HttpClient client = new HttpClient();
        var json = await client.GetStringAsync(url);
        // The response must be a JSON object; a top-level array fails this cast.
        JObject result = (JObject) JsonConvert.DeserializeObject(json);
        SetJson(result);
      }

      // Returns true both after a fetch and when the data was already loaded.
      return true;
    }
  }
}
