/*
 * Implements the app's Authentication against a WordPress site API. Login and Signup send
 * credentials through Wordpress.Api. A non-blank response goes through SaveLogin, which stores it
 * in secure settings under WORDPRESS_USER and returns a WordpressUser. IsLoggedIn rebuilds the
 * user from that stored JSON. Authenticate re-checks the stored cookie with the server, and Logout
 * deletes the stored entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling.Abstractions;
using NordaLix.Utils;
using NordaLix.Xamarin;

namespace NordaLix.Api.Wordpress
{
  public class WordpressAuth : Authentication
  {

    public static string EMAIL = "email";
    public static string PASSWORD = "password";
    public static string LOGIN = "login";
    public static string AUTHENTICATE = "authenticate";
    public static string SIGNUP = "signup";
    public static string COOKIE = "cookie";
    public static string USER_EXISTS = "user_exists";
    public static string WORDPRESS_USER = "wordpress.user";

    public Wordpress Site { get; set; }

    public WordpressAuth(Wordpress site)
    {
      Site = site;
    }

    /// <summary>
    /// Any exception, such as a failed request, is reported as false, the same as a user who does
    /// not exist.
    /// </summary>
    public async override Task<bool> UserExists(string username)
    {
      var values = new Dictionary<string, string>
      {
        { Wordpress.USER_LOGIN, username }
      };

      try
      {
        string json = await Wordpress.Api(Site, USER_EXISTS, values);

        // Only the exact text "true" counts. Different casing or surrounding quotes or whitespace
        // return false.
        return "true".Equals(json);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        return false;
      }
    }

    public async override Task<User> IsLoggedIn()
    {
      // The stored login JSON is the only session state; a blank value means nobody is logged in.
      string json = await Settings.GetSecure(WORDPRESS_USER);

      if (StringUtils.Blank(json))
      {
        return null;
      }
      else
      {
        // The value was parsed as an object before SaveLogin stored it, so the cast matches what
        // was saved.
        JObject data = (JObject)JsonConvert.DeserializeObject(json);

        return new WordpressUser(data);
      }

    }

    public async override Task<bool> Logout()
    {

      await Settings.RemoveSecure(WORDPRESS_USER);

      return true;
    }

    public async override Task<User> Login(string username, string password)
    {
      var values = new Dictionary<string, string>
                    {
                        { Wordpress.USER_LOGIN, username },
                        { Wordpress.USER_PASSWORD, password }
                    };

      // Unlike UserExists, exceptions from the API call are not caught here and reach the caller.
      string json = await Wordpress.Api(Site, LOGIN, values);

      if (StringUtils.Blank(json))
      {
        return null;
      }
      else
      {
        return await SaveLogin(json);
      }
    }

    /// <summary>
    /// The JSON is parsed before it is stored, so a response that is not an object throws and is
    /// not saved.
    /// </summary>
    public static async Task<User> SaveLogin(string json)
    {

      JObject data = (JObject)JsonConvert.DeserializeObject(json);

      await Settings.SetSecure(WORDPRESS_USER, json);

      // The user is built from the parsed object, the same one IsLoggedIn rebuilds later from the
      // stored text.
      return new WordpressUser(data);
    }

    public async override Task<User> Signup(string username, string password, InAppBillingPurchase purchase)
    {
      // The purchase id, token and product are sent only when a purchase is given. Platform and
      // credentials are always sent.
      var values = new Dictionary<string, string>
                                {};

      if (purchase != null)
      {
        values.Add("id", purchase.Id);
        values.Add("token", purchase.PurchaseToken);
        values.Add("product", purchase.ProductId);
      }

      // Any platform other than iOS is reported as "android".
      values.Add("platform", PlatformUtilsInterface.IsiOS() ? "ios" : "android");
      values.Add(Wordpress.USER_LOGIN, username);
      values.Add(Wordpress.USER_PASSWORD, password);


      string json = await Wordpress.Api(Site, SIGNUP, values);

      if (StringUtils.Blank(json))
      {
        return null;
      }
      else
      {
        return await SaveLogin(json);
      }
    }
    public async override Task<User> Authenticate()
    {
      // IsLoggedIn returns either null or a WordpressUser, so the cast holds.
      var user = (WordpressUser)await IsLoggedIn();

      if (user == null)
      {
        return null;
      }
      else
      {
        var values = new Dictionary<string, string>
                {
                    { COOKIE, user.Token }
                };
        try
        {
          string json = await Wordpress.Api(Site, AUTHENTICATE, values);

          // A blank reply returns null but keeps the stored login. Only an exception clears it.
          return StringUtils.Blank(json) ? null : user;
        }
        catch (Exception e)
        {
          //Assume any Exception should invalidate the current user.
          await Logout();
          Console.WriteLine(e.Message);
          return null;
        }
      }
    }
  }
}
