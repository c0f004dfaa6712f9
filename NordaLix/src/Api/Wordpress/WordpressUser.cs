/*
 * User built from the login JSON. The login field serves as both email and username, and the
 * cookie becomes the token that WordpressAuth.Authenticate sends back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NordaLix.Utils;

namespace NordaLix.Api.Wordpress
{
  public class WordpressUser : User
  {

    /// <summary>
    /// The id-only constructor passes no JSON data to the base.
    /// </summary>
    public WordpressUser(string id) : base(id, Wordpress.WORDPRESS, null)
    {
    }

    public WordpressUser(JObject json) : base(null, Wordpress.WORDPRESS, json)
    {
      Id = JsonUtils.GetString(json, Wordpress.ID);
      Title = JsonUtils.GetString(json, Wordpress.DISPLAY_NAME);
      Email = JsonUtils.GetString(json, Wordpress.USER_LOGIN);
      Username = JsonUtils.GetString(json, Wordpress.USER_LOGIN);
      Token = JsonUtils.GetString(json, Wordpress.COOKIE);
    }


  }
}
