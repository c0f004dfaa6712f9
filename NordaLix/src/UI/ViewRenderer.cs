/*
 * Page-level counterpart of ViewCellRenderer. CanRender calls RenderView on ViewItem items as a
 * side effect and claims them at the base Priority; Render returns the item's GetView result.
 */
using NordaLix.UI.Theme;
using Xamarin.Forms;
using NordaLix.Api;

namespace NordaLix.UI
{
    public class ViewRenderer : PageRenderer
    {
        public override long CanRender(Item item, long index)
        {
            if (!(item is ViewItem))
                return -1L;

            ((ViewItem)item).RenderView();
            return Priority;
        }
        
        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            return ((ViewItem)item).GetView(parent, page, design, index);
        }
    }
}
