/*
 * Loads a WordPress category taxonomy as a tree of item lists. Normally it pages through the
 * categories whose parent is its Id. Each row becomes a nested WordpressCategories when the
 * category has no posts, or a WordpressPosts list when it has posts. With LoadAll, it drops the
 * parent filter and fetches up to 1000 categories at once. It then builds that flat array into a
 * tree, takes the subtree under this Id, prunes empty branches and stops paging. Subclasses choose
 * the node types and field mapping through GetSame, GetDifferent and SetJSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NordaLix.Utils;

namespace NordaLix.Api.Wordpress
{
    public class WordpressCategories : WordpressItemList
    {
        protected bool loadall = false;

        /// <summary>
        /// Setting LoadAll also changes Query: true removes the parent filter so every category is
        /// returned, and false restores parent = Id.
        /// </summary>
        public bool LoadAll
        {
            get { return loadall; }
            set
            {
                loadall = value;
                if (loadall)
                {
                    Query.Remove(Wordpress.PARENT);
                }
                else
                {
                    Query[Wordpress.PARENT] = Id;
                }
            }
        }

        public override int PerPage
        {
            get
            {
                if (LoadAll)
                {
                    // In LoadAll mode one page of 1000 is requested, ignoring both perpage and the
                    // site default.
                    return 1000;
                }
                else
                {
                    // A perpage of zero or less falls back to the site's PerPage.
                    return (perpage <= 0) ? Site.PerPage : perpage;
                }
            }
            set { perpage = value; }
        }

        /// <summary>
        /// When true, GetAll prunes branches that lead to no category with posts.
        /// </summary>
        protected bool RemoveEmpty = true;

        public WordpressCategories(Wordpress site, string id) : base(site, id)
        {
            Init();
        }

        public virtual void SetJSON(WordpressItemList item, JObject data)
        {
            // The numeric id is turned into a string, e.g. 42 becomes "42".
            item.Id = JsonUtils.GetLong(data, Wordpress.ID) + "";
            item.Title = JsonUtils.GetString(data, Wordpress.NAME);
            item.Body = JsonUtils.GetString(data, Wordpress.DESCRIPTION);
            item.Icon = GetImage(data, Wordpress.MEDIUM_LARGE);
            item.Image = GetImage(data, Wordpress.LARGE);
        }

        public void Init()
        {
            Suffix = Wordpress.CATEGORIES;
            PostType = Wordpress.CATEGORIES;
            // The parent filter equals the own id, so the first request returns direct
            // subcategories. SameChildren marks this node's children as category lists, which
            // AddHierarchy and RemoveEmptyChildren descend into.
            Query[Wordpress.PARENT] = Id;
            SameChildren = true;
        }

        public override List<Item> GetList(JArray list)
        {
            if (!LoadAll)
            {
                // Paged mode returns only the rows of this request as direct children.
                return GetChildren(list);
            }
            else
            {
                return GetAll(list);
            }
        }

        public virtual List<Item> GetChildren(JArray list)
        {
            List<Item> items = new List<Item>();
            if (list != null)
            {
                foreach (JObject row in list)
                {
                    WordpressItemList item = GetItem(row);
                    item.Parent = this;
                    items.Add(item);
                }
            }
            return items;
        }


        public virtual List<Item> GetAll(JArray list)
        {
            // The root comes from GetSame, so a subclass builds its own node type. AddHierarchy
            // consumes the rows it places from the list.
            WordpressCategories root = GetSame(Wordpress.TOP);
            AddHierarchy(root, list);
            // Finds this category's node anywhere below the root; int.Parse throws for a
            // non-numeric Id.
            WordpressItemList top = GetHierarchy(root, int.Parse(Id));
            if (RemoveEmpty) RemoveEmptyChildren(top);
            // The whole tree arrives in one request, so no further page is requested.
            Page = NOMORE;
            // Only the nodes below this category are returned, already nested with their own
            // children.
            return top.Children;
        }

        public virtual WordpressItemList GetItem(JObject row)
        {
            long count = JsonUtils.GetLong(row, Wordpress.COUNT);
            string id = JsonUtils.GetLong(row, Wordpress.ID) + "";

            //If the count is 0 then spend less resources loading the actual posts.  Also if a menu structure were empty it would not show.
            WordpressItemList item = (count > 0) ? GetDifferent(id) : GetSame(id);
            // Empty is true exactly when the category reports no posts. RemoveEmptyChildren reads
            // it for nodes that do not hold categories.
            item.Empty = (count <= 0);
            SetJSON(item, row);
            return item;
        }

        public virtual WordpressCategories GetSame(string id)
        {
            return new WordpressCategories(Site, id);
        }

        public virtual WordpressItemList GetDifferent(string id)
        {
            // A new Query replaces the default one and filters posts by this category id.
            return new WordpressPosts(Site, id) { Query = new Dictionary<string, object>() { { Wordpress.CATEGORIES, id } } };
        }

        /// <summary>
        /// Returns true when no node in the subtree is a category with posts. Index i advances only
        /// past kept children, because Remove shifts later children down. Example: with children
        /// [empty category A, posts list B], A is removed while i stays 0, then B is kept and the
        /// result is false.
        /// </summary>
        public virtual bool RemoveEmptyChildren(WordpressItemList top)
        {
            if (top.SameChildren)
            {
                int i = 0;
                var empty = true;
                while (i < top.Children.Count)
                {
                    WordpressItemList child = (WordpressItemList)top.Children[i];

                    bool removal = RemoveEmptyChildren(child);
                    if (removal)
                    {
                        top.Children.Remove(child);
                    }
                    else
                    {
                        empty = false;
                        i++;
                    }
                }
                return empty;
            }
            // A node that does not hold categories is judged by its own Empty flag. A category
            // node is judged only by whether any child survives.
            return top.Empty;
        }

        /// <summary>
        /// Checks direct children first and descends only when none match. It returns null when the
        /// id is absent, and each child id must parse as an integer.
        /// </summary>
        public virtual WordpressItemList GetHierarchy(Item item, int id)
        {
            foreach (Item child in item.Children)
            {
                if (int.Parse(child.Id) == id)
                {
                    return (WordpressItemList)child;
                }
            }

            //Keep the structure intact
            foreach (WordpressItemList child in item.Children)
            {
                Item trail = GetHierarchy(child, id);
                if (trail != null)
                {
                    return (WordpressItemList)trail;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves each row whose parent field equals this node's id out of items and into this node.
        /// It then recurses into category children with the rows that remain, so each row is placed
        /// at most once. Example: under node 5, row {id 8, parent 5} is attached and removed. Row
        /// {id 9, parent 8} is then placed only if node 8 is a category (count 0), because a posts
        /// list is not descended into.
        /// </summary>
        public virtual void AddHierarchy(WordpressItemList parent, JArray items)
        {
            if (items.Count > 0)
            {
                // The parent id must be numeric; long.Parse throws otherwise.
                long parentid = long.Parse(parent.Id);

                var i = 0;
                while (i < items.Count)
                {
                    JObject item = (JObject)items[i];
                    long itemparent = JsonUtils.GetLong(item, Wordpress.PARENT);
                    if (itemparent == parentid)
                    {

                        //If the count is 0 then spend less resources loading the actual posts.  Also if a menu structure were empty it would not show.
                        WordpressItemList current = GetItem(item);

                        if (current is WordpressCategories)
                        {
                            WordpressCategories c = (WordpressCategories)current;
                            // Nested categories are marked loaded with no further pages and
                            // LoadAll on, so they show the children built here without a new
                            // request.
                            c.Page = NOMORE;
                            c.DataLoaded = true;
                            c.LoadAll = true;
                        }

                        parent.AddChild(current);
                        // i is not advanced after a removal, since the next row moves into this
                        // index.
                        items.Remove(item);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            foreach (Item child in parent.Children)
            {
                if (child is WordpressItemList)
                {
                    WordpressItemList next = (WordpressItemList)child;
                    if (next.SameChildren)
                    {
                        AddHierarchy(next, items);
                    }
                }
            }
        }
        /// <summary>
        /// In LoadAll mode the paging step is skipped, so the NOMORE set by GetAll is not undone.
        /// </summary>
        protected override void SetToken(List<Item> items)
        {
            if (!LoadAll)
            {
                base.SetToken(items);
            }
        }
    }
}
