using NordaLix.UI.Theme;
using Xamarin.Forms;
using NordaLix.Api;

namespace NordaLix.UI
{
    /// <summary>
    /// Renders an item as a TableViewComponent list. The separator setting is passed on unchanged,
    /// and FROMDESIGN means use the design default.
    /// </summary>
    public class TableListRenderer : ListRenderer
    {
        public int ShowSeparators { get; set; } = Design.FROMDESIGN;

        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            TableViewComponent tvc = new TableViewComponent(this, design)
            {
                Item = item,
                Page = page,
                Parent = parent,
                ShowSeparators = ShowSeparators
            };

            return tvc.View;
        }
    }
}
