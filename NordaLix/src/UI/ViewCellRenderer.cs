/*
 * Renders ViewItem children as cells. CanRender calls RenderCellView on the item as a side effect
 * and then claims it at fixed priority 3; Render returns the item's GetCellView result.
 */
using NordaLix.Api;
using Xamarin.Forms;
using NordaLix.UI.Theme;

namespace NordaLix.UI
{
    public class ViewCellRenderer : CellRenderer
    {
        public override long CanRender(Item item, long index)
        {
            if (!(item is ViewItem))
                return -1L;

            ((ViewItem)item).RenderCellView();
            return 3;
        }

        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            return ((ViewItem)item).GetCellView(parent, page, design, index);
        }
    }
}
