using Newtonsoft.Json;

namespace NordaLix.Api
{
  /// <summary>
  /// Static item using the "master" suffix and, by default, the PREFIX_NORDALIX prefix.
  /// </summary>
  public class MasterItem : StaticItem
  {
    public static string SUFFIX_MASTER = "master";
    public MasterItem() : this(null) { }
    public MasterItem(string id) : this(id, Item.PREFIX_NORDALIX) {}
    public MasterItem(string id, string prefix): base(id, prefix, SUFFIX_MASTER)
    {
      // Set after the base constructor has run, so it overrides any IsSingle value the base
      // assigned.
      IsSingle = false;
    }
  }
}
