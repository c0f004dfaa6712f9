/*
 * Presents ChildItem under fields of its own. Each text field and IsSingle falls back to
 * ChildItem's value while the wrapper's own is null, while children, their handling, loading and
 * paging go straight to ChildItem. ChildItem must be set before any fallback or forwarded member
 * is used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NordaLix.Api
{
    /// <summary>
    /// Shows another item, ChildItem, under its own fields: it loads, pages and lists ChildItem's
    /// children, and each field it leaves unset is ChildItem's.
    /// </summary>
    public class WrapperItem : Item
    {
        /// <summary>
        /// Null until IsSingle is set, so IsSingle follows ChildItem; once set, ChildItem's value
        /// is ignored.
        /// </summary>
        private bool? single;

        public Item ChildItem { get; set; }

        public WrapperItem() : base()
        {
        }

        /// <summary>
        /// Example: with no own Title and ChildItem titled "News", Title reads "News"; after
        /// setting "Top" it reads "Top".
        /// </summary>
        public override string Title { get { return base.Title ?? ChildItem.Title; } set { base.Title = value; } }
        public override string Body { get { return base.Body ?? ChildItem.Body; } set { base.Body = value; } }
        public override string Excerpt { get { return base.Excerpt ?? ChildItem.Excerpt; } set { base.Excerpt = value; } }
        public override string Link { get { return base.Link ?? ChildItem.Link; } set { base.Link = value; } }
        public override string Icon { get { return base.Icon ?? ChildItem.Icon; } set { base.Icon = value; } }
        public override string Image { get { return base.Image ?? ChildItem.Image; } set { base.Image = value; } }
        public override bool IsSingle { get { return single ?? ChildItem.IsSingle; } set { single = value; } }

        /// <summary>
        /// Kept on ChildItem, whose children are the ones opened.
        /// </summary>
        public override long HandleChildren { get { return ChildItem.HandleChildren; } set { ChildItem.HandleChildren = value; } }

        /// <summary>
        /// Setting Children replaces ChildItem's list, so both always see one list.
        /// </summary>
        public override List<Item> Children { get { return ChildItem.Children; } set { ChildItem.Children = value; } }

        public override async Task<bool> LoadDataImplementation()
        {
            return await ChildItem.LoadData();
        }

        public override async Task<List<Item>> GetNextChildrenImplementation()
        {
            return await ChildItem.GetNextChildren();
        }

        public override void Clear()
        {
            ChildItem.Clear();
            // The wrapper's own DataLoaded is reset alongside the cleared ChildItem.
            DataLoaded = false;
        }
    }
}
