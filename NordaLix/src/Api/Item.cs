using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NordaLix.Utils;

namespace NordaLix.Api
{
    /// <summary>
    /// A piece of content: its fields, its children, and how it loads them. Prefix and Suffix name
    /// the service and the kind of item.
    /// </summary>
    public class Item
    {
        public static string PREFIX_NORDALIX = "nordalix";

        protected string id;
        protected string searchterm;
        protected HashMap<string, object> meta;
        private string embedurl;
        private object raw;
        private long handlelinks = NordaLix.OPEN_DEFAULT;

        public Item()
        {
        }

        public Item(string id, string prefix, string suffix)
        {
            this.id = id;
            Prefix = prefix;
            Suffix = suffix;
        }

        public string Id { get { return id; } set { id = value; } }
        public string Prefix { get; set; }
        public string Suffix { get; set; }

        public virtual string Title { get; set; }
        public virtual string Body { get; set; }
        public virtual string Excerpt { get; set; }
        public virtual string Link { get; set; }
        public virtual string Icon { get; set; }
        public virtual string Image { get; set; }
        /// <summary>
        /// The default DateTime means the item has no date.
        /// </summary>
        public DateTime Created { get; set; }

        public Item Owner { get; set; }
        public Item Parent { get; set; }
        public virtual List<Item> Children { get; set; } = new List<Item>();

        /// <summary>
        /// The service's answer the item was filled from. Setting it marks the item loaded, so an
        /// item built from an answer needs no load of its own.
        /// </summary>
        public object Raw { get { return raw; } set { raw = value; DataLoaded = value != null; } }
        /// <summary>
        /// True when the raw video is played rather than an embed; video items turn it on.
        /// </summary>
        public virtual bool HasRaw { get { return false; } }

        public bool DataLoaded { get; set; }
        public virtual bool IsSingle { get; set; } = true;
        public bool IsSearch { get; set; }

        /// <summary>
        /// How this item opens (NordaLix.OPEN_*). Left at OPEN_DEFAULT it follows the parent's
        /// HandleChildren.
        /// </summary>
        public long HandleLinks
        {
            get { return (handlelinks == NordaLix.OPEN_DEFAULT && Parent != null) ? Parent.HandleChildren : handlelinks; }
            set { handlelinks = value; }
        }

        public virtual long HandleChildren { get; set; } = NordaLix.OPEN_DEFAULT;

        public virtual string EmbedUrl { get { return embedurl; } set { embedurl = value; } }
        public virtual string Embed { get { return HtmlUtils.Iframe(EmbedUrl); } }
        public string StreamUrl { get; set; }
        public string FileUrl { get; set; }

        public virtual string Html { get { return Body; } }

        public virtual HashMap<string, object> Meta
        {
            get { meta = meta == null ? new HashMap<string, object>() : meta; return meta; }
            set { meta = value; }
        }

        public virtual object GetMeta(string key)
        {
            return Meta.Get(key);
        }

        public virtual string SearchTerm { get { return searchterm; } set { searchterm = value; } }

        public void AddChild(Item child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void AddChildren(List<Item> children)
        {
            foreach (Item child in children)
            {
                AddChild(child);
            }
        }

        /// <summary>
        /// Loads once: later calls answer from DataLoaded until Clear.
        /// </summary>
        public async Task<bool> LoadData()
        {
            if (!DataLoaded)
            {
                DataLoaded = await LoadDataImplementation();
            }
            return DataLoaded;
        }

        public virtual Task<bool> LoadDataImplementation()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Extra data the page may need, such as a video's stream.
        /// </summary>
        public virtual Task<bool> LoadOptional()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The next page of children. Those the implementation did not add itself are added here.
        /// </summary>
        public async Task<List<Item>> GetNextChildren()
        {
            List<Item> next = await GetNextChildrenImplementation();
            if (next != null)
            {
                foreach (Item child in next)
                {
                    if (!Children.Contains(child))
                    {
                        AddChild(child);
                    }
                }
            }
            return next;
        }

        public virtual Task<List<Item>> GetNextChildrenImplementation()
        {
            return Task.FromResult(new List<Item>());
        }

        /// <summary>
        /// Loads the results for term and answers whether they loaded; none found is an empty list.
        /// </summary>
        public async Task<bool> Search(string term)
        {
            SearchTerm = term;
            Clear();
            return await LoadData();
        }

        /// <summary>
        /// Drops the loaded children so the next load fetches them again.
        /// </summary>
        public virtual void Clear()
        {
            DataLoaded = false;
            Children = new List<Item>();
        }
    }
}
