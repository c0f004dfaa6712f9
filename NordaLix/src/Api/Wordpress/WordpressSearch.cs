/*
 * Searches WordPress posts. Each setter (Type, Categories, SearchTerm) writes its value into
 * Query, so the next list request carries it.
 */
using System.Collections.Generic;
using NordaLix.Utils;
using Newtonsoft.Json.Linq;

namespace NordaLix.Api.Wordpress
{
  public class WordpressSearch : WordpressPosts
  {
    /// <summary>
    /// The field default is not in Query until Type is assigned through the setter.
    /// </summary>
    private string type = Wordpress.ANY;
    public string Type
    {
      get { return type; }
      set
      {
        type = value;
        Query[Wordpress.SUBTYPE] = type;
      }
    }

    protected List<long> categories;
    public List<long> Categories
    {
      get { return categories; }
      set
      {
        categories = value;
        // The ids are joined with commas, e.g. [3, 7] becomes "3,7". A null list makes string.Join
        // throw.
        Query[Wordpress.CATEGORIES] = string.Join(",", categories);
      }
    }

    public override string SearchTerm
    {
      get { return searchterm; }
      set
      {
        searchterm = value;
        Query[Wordpress.SEARCH] = searchterm;
      }
    }

    public WordpressSearch(Wordpress site, List<long> categories) : this(site)
    {
      Categories = categories;
    }

    public WordpressSearch(Wordpress site) : base(site, Wordpress.SEARCH)
    {
      IsSearch = true;
    }
  }
}
