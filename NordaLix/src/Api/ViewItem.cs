using NordaLix.UI;
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.Api
{
    /// <summary>
    /// An item that supplies its own views. ViewRenderer and ViewCellRenderer call RenderView or
    /// RenderCellView when they check the item, so the view is prepared there; GetView and
    /// GetCellView then hand it out.
    /// </summary>
    public abstract class ViewItem : StaticItem
    {
        public abstract void RenderView();

        public abstract void RenderCellView();

        public abstract View GetView(Parent parent, Page page, Design design, long index);

        public abstract View GetCellView(Parent parent, Page page, Design design, long index);
    }
}
