namespace NordaLix.Api
{
    /// <summary>
    /// The author, publisher or genre an item belongs to.
    /// </summary>
    public class OwnerItem : Item
    {
        public OwnerItem(string id) : base(id, PREFIX_NORDALIX, "owner")
        {
        }
    }
}
