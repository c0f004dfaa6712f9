using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NordaLix.Api;
using NordaLix.UI.Theme;

namespace NordaLix.UI
{
    /// <summary>
    /// Where items open: each Open makes a page, loads the item, renders it into the page and shows
    /// the page. The first page is the root; later pages are pushed on Navigation.
    /// </summary>
    public abstract class Parent
    {
        protected bool opened = false;

        public abstract Page Page { get; }
        public abstract INavigation Navigation { get; }

        /// <summary>
        /// How items opened here open (NordaLix.OPEN_*).
        /// </summary>
        public long HandleLinks { get; set; } = NordaLix.OPEN_DEFAULT;

        /// <summary>
        /// Whether the parent already shows its first page: until then Open gives it its root,
        /// afterwards Open pushes on Navigation.
        /// </summary>
        public virtual bool FirstOpen()
        {
            return opened;
        }

        public async Task<bool> Open(Item item)
        {
            return await Open(item, NordaLix.Design);
        }

        public async Task<bool> Open(Item item, Design design)
        {
            return await Open(item, design, null);
        }

        /// <summary>
        /// A null renderer means the best page renderer for the item. Answers false when loading
        /// failed and the page offers a retry instead.
        /// </summary>
        public async Task<bool> Open(Item item, Design design, Renderer renderer)
        {
            ContentPage page = new ContentPage()
            {
                Title = item.Title,
                BackgroundColor = design.NavBackgroundColor
            };

            bool shown = await Refresh(page, item, design, renderer);
            await Show(page, item);
            return shown;
        }

        /// <summary>
        /// Loads the item and renders it into the page. When loading throws, the page shows the
        /// error through a RetryRenderer that refreshes with the same renderer when tapped.
        /// </summary>
        public async Task<bool> Refresh(Page page, Item item, Design design, Renderer renderer)
        {
            try
            {
                await NordaLix.Load(item);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                ((ContentPage)page).Content = NordaLix.Render(item, this, page, design, new RetryRenderer(renderer) { Error = ex.Message });
                return false;
            }

            ((ContentPage)page).Content = NordaLix.Render(item, this, page, design, renderer);
            return true;
        }

        /// <summary>
        /// Pushes the page on Navigation; pushed on an empty navigation stack, the first page is its
        /// root.
        /// </summary>
        protected virtual async Task Show(Page page, Item item)
        {
            opened = true;
            await Navigation.PushAsync(page);
        }
    }
}
