/*
 * Lists the videos of one genre. It queries the videos post type filtered by the genre id and
 * turns each row into a WPVSVideo whose parent is this list.
 */
using System.Collections.Generic;
using NordaLix.Xamarin;
using NordaLix.UI;
using NordaLix.Utils;
using Newtonsoft.Json.Linq;

namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSVideoList : WordpressPosts
  {

    public WPVSVideoList(Wordpress site, string id) : base(site, id)
    {
      Suffix = WPVSMain.GENRES;
      PostType = WPVSMain.VIDEOS;
      int check;
      // Only a numeric id adds a filter: "12" adds wpvsgenres=12, while a non-numeric id leaves
      // the list without a genre filter.
      if (int.TryParse(id, out check))
      {
        Query.Add(WPVSMain.GENRES, id);
      }
    }

    public override List<Item> GetList(JArray list)
    {
      List<Item> items = new List<Item>();
      // A null list yields an empty list.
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
