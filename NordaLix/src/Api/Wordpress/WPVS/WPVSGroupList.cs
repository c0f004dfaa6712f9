/*
 * Category list for the WPVS genre taxonomy. Genres with no posts become further WPVSGroupList
 * nodes, and genres with posts become WPVSVideoList lists. Both use the thumbnail image for icon
 * and image.
 */
using Newtonsoft.Json.Linq;
using NordaLix.Utils;

namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSGroupList : WordpressCategories
  {

    public WPVSGroupList(Wordpress site, string id) : base(site, id)
    {
      Suffix = WPVSMain.GENRES;
      PostType = WPVSMain.GENRES;
    }

    public override WordpressCategories GetSame(string id)
    {
      return new WPVSGroupList(Site, id);
    }


    public override WordpressItemList GetDifferent(string id)
    {
      return new WPVSVideoList(Site, id);
    }

    public override void SetJSON(WordpressItemList item, JObject data)
    {
      base.SetJSON(item, data);
      // These assignments replace the medium-large and large images set by the base SetJSON.
      item.Icon = GetImage(data, Wordpress.THUMBNAIL);
      item.Image = GetImage(data, Wordpress.THUMBNAIL);
    }
  }
}
