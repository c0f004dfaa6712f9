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

    /// <summary>
    /// Walks IMAGE_SIZES from the requested size onward and returns the first non-blank URL, so a
    /// missing size falls back to the next listed one. An unknown size or no images object gives
    /// "".
    /// </summary>
    public virtual string GetImage(JObject data, string size)
    {
      JObject images = JsonUtils.GetObject(data, Wordpress.IMAGES);
      if (images != null && Wordpress.IMAGE_SIZES.IndexOf(size) >= 0)
      {
        for (int i = Wordpress.IMAGE_SIZES.IndexOf(size); i < Wordpress.IMAGE_SIZES.Count; i++)
        {
          string typedsize = Wordpress.IMAGE_SIZES[i];
          string check = JsonUtils.GetString(images, typedsize);
          if (!StringUtils.Blank(check))
          {
            return check;
          }
        }
        // The loop returns on its first pass, so this yields the value of the first key of data
        // itself, not of images.
        foreach (var o in data)
        {
          return JsonUtils.GetString(data, o.Key);
        }
      }
      return "";
    }
  }
}
