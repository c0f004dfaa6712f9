/*
 * Base for WordPress items: ties an Item to its site under the WORDPRESS prefix. GetImage picks an
 * image URL of a wanted size from a row's images object.
 */
using Newtonsoft.Json.Linq;
using NordaLix.Utils;

namespace NordaLix.Api.Wordpress
{
  public abstract class WordpressItem : Item
  {
    public Wordpress Site { get; set; }

    public WordpressItem(Wordpress site, string id, string suffix) : base(id, Wordpress.WORDPRESS, suffix)
    {
      Site = site;
    }

    public virtual string GetImage(JObject data, string size)
    {
      JObject images = JsonUtils.GetObject(data, Wordpress.IMAGES);
      // A size missing from IMAGE_SIZES, or a row with no images object, returns an empty string.
      if (images != null && Wordpress.IMAGE_SIZES.IndexOf(size) >= 0)
      {
        // Starts at the requested size and moves on in list order. Example: a request for the size
        // at index 2 checks index 2, then 3, and so on, returning the first non-blank URL.
        for (int i = Wordpress.IMAGE_SIZES.IndexOf(size); i < Wordpress.IMAGE_SIZES.Count; i++)
        {
          string typedsize = Wordpress.IMAGE_SIZES[i];
          string check = JsonUtils.GetString(images, typedsize);
          if (!StringUtils.Blank(check))
          {
            return check;
          }
        }
        // None of the listed sizes is present, so the first image of any other size is used.
        foreach (var o in images)
        {
          return JsonUtils.GetString(images, o.Key);
        }
      }
      return "";
    }
  }
}
