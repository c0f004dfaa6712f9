/*
 * Base for all renderers: CanRender scores an item for selection and Render builds its view, with
 * index -1 meaning no list position.
 */
using NordaLix.Api;
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public abstract class Renderer
    {
        /// <summary>
        /// Score returned by CanRender unless a subclass overrides it; the higher score wins in
        /// NordaLix.GetRenderer.
        /// </summary>
        public long Priority { get; set; } = 1;

        protected Renderer() { }

        public long CanRender(Item item)
        {
            return CanRender(item, -1);
        }

        public virtual long CanRender(Item item, long index)
        {
            return Priority;
        }

        public View Render(Item item, Parent parent, Page page, Design design)
        {
            return Render(item, parent, page, design, -1);
        }

        public abstract View Render(Item item, Parent parent, Page page, Design design, long index);
    }
}
