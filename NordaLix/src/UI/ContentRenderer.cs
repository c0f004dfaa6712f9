/*
 * Base for renderers that can supply extra content beside their main view; by default
 * RenderAdditional produces nothing.
 */
using Xamarin.Forms;
using NordaLix.Api;
using NordaLix.UI.Theme;

namespace NordaLix.UI
{
    public abstract class ContentRenderer : Renderer
    {
        public virtual View RenderAdditional(Item item, Parent parent, Page page, Design design)
        {
            return null;
        }
    }
}
