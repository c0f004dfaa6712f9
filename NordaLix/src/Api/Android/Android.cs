/*
 * Holds the JSON field names, the item prefix and suffix strings and the request URL used by
 * AndroidApp and AndroidPublisher. Url adds the API key parameter only when ApiKey is not blank.
 * Its setter replaces only the base URL.
 */
using NordaLix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.Forms;
using System.Diagnostics.Contracts;
using NordaLix.Api.iTunes;

namespace NordaLix.Api.Android
{
  public static class Android
  {
    public static string ANDROID_PREFIX = "android";
    /// <summary>
    /// The app suffix reuses the iTunes software media constant instead of an Android-specific
    /// string.
    /// </summary>
    public static string ANDROID_APP = iTunes.iTunes.MEDIA_SOFTWARE;
    public static string ANDROID_PUBLISHER = "publisher";

    public static string ID = "id";
    public static string ICON_URL = "icon_url";
    public static string PUBLISHER_ID = "publisher_id";
    public static string PUBLISHER_NAME = "publisher_name";
    public static string PUBLISHER_LINK = "publisher_url";
    public static string DESCRIPTION = "description";
    public static string STATUS_UNIX_TIMESTAMP = "status_unix_timestamp";
    public static string RELEASE_DATE = "release_date";
    public static string APP_NAME = "app_name";
    public static string STORE_URL = "store_url";


    public static string url = "https://api.appcatalog.example/api/?_method=getAndroidApps";
    public static string Url {
      get
      {
        // With ApiKey "K", the result is the base URL followed by "&_apikey=K". With a blank key,
        // the base URL is returned unchanged.
        return url + (StringUtils.Blank(ApiKey) ? "" : "&_apikey=" + ApiKey);
      }
      set
      {
        url = value;
      }
    }

    public static string ApiKey { get; set; }


  }
}
