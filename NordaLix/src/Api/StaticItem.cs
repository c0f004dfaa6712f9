namespace NordaLix.Api
{
    /// <summary>
    /// An item whose content is given in code, so it has nothing to load.
    /// </summary>
    public class StaticItem : Item
    {
        public StaticItem() : base()
        {
        }

        public StaticItem(string id, string prefix, string suffix) : base(id, prefix, suffix)
        {
        }
    }
}
