/*
 * Base for paged lists fetched from Site.Wpv2, followed by PostType and the encoded Query. Page
 * holds the next page to request, or NOMORE. LoadDataImplementation refetches page 1 and replaces
 * Children. GetNextChildrenImplementation fetches the current Page and appends the results.
 * SetToken advances Page after a non-empty page and stops after an empty one. Subclasses turn rows
 * into items through GetList.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NordaLix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NordaLix.Api.Wordpress
{
  public abstract class WordpressItemList : WordpressItem
  {

    /// <summary>
    /// Marks that no further page should be requested.
    /// </summary>
    public static int NOMORE = -1;

    public int Page { get; set; } = 1;

    public string PostType { get; set; } = Wordpress.POSTS;


    protected int perpage = 0;

    public bool Empty = false;

    public bool SameChildren = false;

    private Dictionary<string, object> query;

    public WordpressItemList(Wordpress site, string termid) : this(site, termid, Wordpress.CATEGORIES)
    {
      IsSingle = false;
    }

    public WordpressItemList(Wordpress site, string termid, string taxonomy) : base(site, termid, taxonomy)
    {
      IsSingle = false;
    }

    public override async Task<List<Item>> GetNextChildrenImplementation()
    {
      if (Page != NOMORE)
      {
        JArray list = await LoadList(Page);
        var items = GetList(list);
        AddChildren(items);
        SetToken(items);
        return items;
      }
      // Once paging has stopped, an empty list is returned without a request.
      return new List<Item>();
    }

    public override async Task<bool> LoadDataImplementation()
    {
      // Example: a non-empty first page moves Page to 2 through SetJson's SetToken call; an empty
      // one sets NOMORE.
      Page = 1;
      SetJson(await LoadList());
      return true;
    }

    protected async Task<JArray> LoadList()
    {
      return await LoadList(1);
    }

    public virtual int PerPage
    {
      get { return perpage <= 0 ? Site.PerPage : perpage; }
      set { perpage = value; }
    }

    public Dictionary<string, object> Query
    {
      // Created on first access, so Query never returns null.
      get { query = query == null ? new Dictionary<string, object>() : query; return query; }
      set { query = value; }
    }
    public abstract List<Item> GetList(JArray list);

    public virtual void SetJson(JArray list)
    {
      Raw = list;
      Children = GetList(list);
      SetToken(Children);
    }

    protected virtual void SetToken(List<Item> items)
    {
      if (items.Count > 0)
      {
        Page += 1;
      }
      else
      {
        Page = NOMORE;
      }
    }

    protected virtual async Task<JArray> LoadList(int page)
    {
      // Page size and page number are written into the shared Query on each call, so they stay in
      // the dictionary afterwards.
      Query[Wordpress.PERPAGE] = PerPage;
      Query[Wordpress.PAGE] = page;
      string url = Site.Wpv2 + PostType + NetUtils.EncodeParams(Query);
      string json = await Wordpress.Request(url);
      // A null response becomes an empty array, which leads SetToken to stop paging. A JSON object
      // response fails this cast.
      return json != null ? (JArray)JsonConvert.DeserializeObject(json) : new JArray();
    }
  }
}
