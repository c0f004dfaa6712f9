/*
 * Searches posts of the VIDEOS_TYPE subtype, optionally filtered by categories. GetList turns each
 * result row into a WPVSVideo whose parent is this search.
 */
using System.Collections.Generic;
using NordaLix.Xamarin;
using NordaLix.UI;
using Newtonsoft.Json.Linq;

namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSSearch : WordpressSearch
  {

    public WPVSSearch(Wordpress site, List<long> categories) : base(site, categories)
    {
      // Assigning Type writes the subtype into Query through the base setter.
      Type = WPVSMain.VIDEOS_TYPE;
    }

    public WPVSSearch(Wordpress site) : base(site)
    {
      Type = WPVSMain.VIDEOS_TYPE;
    }

    public override List<Item> GetList(JArray list)
    {
      List<Item> items = new List<Item>();
      // A null list yields an empty result rather than an error.
      if (list != null)
      {
        foreach (JObject row in list)
        {
          var item = new WPVSVideo(Site, row)
          {
            Parent = this
          };
          items.Add(item);
        }
      }

      return items;
    }
  }
}
