/*
 * Wraps a TabbedPage as a Parent. The page is the tab container, navigation follows whichever tab
 * is current, and FirstOpen always reports true.
 */
using Xamarin.Forms;
using NordaLix.Api;
using NordaLix.UI.Theme;

namespace NordaLix.UI
{
    public class TabParent : Parent
    {
        public TabbedPage Tabs { get; set; }

        public override Page Page { get { return Tabs; } }
        public override INavigation Navigation { get { return Tabs.CurrentPage.Navigation; } }

        public TabParent()
        {
            // The parameterless form colours the tab bar from the global NordaLix design; the
            // other constructor uses the given page as is.
            Tabs = new TabbedPage()
            {
                BarBackgroundColor = NordaLix.Design.TabsColor
            };
        }

        public TabParent(TabbedPage tabs)
        {
            Tabs = tabs;
        }

        public override bool FirstOpen()
        {
            return true;
        }
    }
}
