/*
 * Represents an Android publisher as an Item whose children are its apps. LoadDataImplementation
 * requests Android.Url with the escaped publisher id and an optional parent app. SetJson then
 * turns each element of the response's "results" array into an AndroidApp child.
 */
using System.Threading.Tasks;
using NordaLix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Diagnostics.Contracts;

namespace NordaLix.Api.Android
{
  public class AndroidPublisher : Item
  {
    public string ParentApp { get; set; }

    public AndroidPublisher(string id) : this(id, null)
    {
    }

    public AndroidPublisher(string id, string parentapp) : base(id, global::NordaLix.Api.Android.Android.ANDROID_PREFIX, global::NordaLix.Api.Android.Android.ANDROID_PUBLISHER)
    {
      ParentApp = parentapp;
      // The id doubles as the title, since SetJson adds children but never sets a name.
      Title = id;
    }

    public void SetJson(JArray json)
    {
      Raw = json;
      foreach (var item in json)
      {
        // Each element must be a JSON object for the cast. Each one becomes a fully populated
        // AndroidApp, so the apps need no separate fetch.
        AddChild(new AndroidApp((JObject) item));
      }
    }

    public override async Task<bool> LoadDataImplementation()
    {
      if (!DataLoaded)
      {
        // The publisher id is escaped. The "&parent=" part is added only when ParentApp is not
        // blank.
        string url = $"{(global::NordaLix.Api.Android.Android.Url)}&publisher={System.Uri.EscapeDataString(Id)}{(StringUtils.Blank(ParentApp) ? "" : "&parent=" + ParentApp)}";

        HttpClient client = new HttpClient();
        var json = await client.GetStringAsync(url);
        JObject result = (JObject) JsonConvert.DeserializeObject(json);
        SetJson(JsonUtils.GetArray(result, "results"));
      }
      return true;
    }
  }
}
