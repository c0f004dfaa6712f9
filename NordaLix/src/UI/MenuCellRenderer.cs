/*
 * Draws items whose parent is a MasterItem as simple cells with a score of 3; all other items
 * score 0.
 */
using NordaLix.Api;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xam.Forms.VideoPlayer;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI
{
    public class MenuCellRenderer : SimpleCellRenderer
    {
        public override long CanRender(Item item, long index)
        {
            if (item.Parent != null) if (item.Parent is MasterItem) return 3;
            return 0;
        }
    }
}
