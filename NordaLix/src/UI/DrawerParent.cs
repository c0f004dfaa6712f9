using System.Threading.Tasks;
using Xamarin.Forms;
using NordaLix.Api;

namespace NordaLix.UI
{
    /// <summary>
    /// A Parent backed by a flyout (master-detail) page. The first item opened is the menu: its
    /// page lists its children in the flyout. Opening one of those children shows it in the
    /// detail, in a navigation page of its own; anything else opened is pushed on the detail's
    /// navigation.
    /// </summary>
    public class DrawerParent : Parent
    {
        public FlyoutPage Drawer { get; set; }
        private Item menu;

        public override Page Page { get { return Drawer; } }
        public override INavigation Navigation { get { return Drawer.Detail.Navigation; } }

        public DrawerParent()
        {
            Drawer = new FlyoutPage()
            {
                Detail = NewNavigator(null)
            };
        }

        protected override async Task Show(Page page, Item item)
        {
            if (!FirstOpen())
            {
                opened = true;
                menu = item;
                // The flyout page must have a title.
                page.Title = item.Title ?? NordaLix.Name;
                Drawer.Flyout = page;

                if (item.Children.Count > 0)
                {
                    await Open(item.Children[0]);
                }
            }
            else if (menu.Children.Contains(item))
            {
                Drawer.Detail = NewNavigator(page);
                Drawer.IsPresented = false;
            }
            else
            {
                await Navigation.PushAsync(page);
            }
        }

        private NavigationPage NewNavigator(Page root)
        {
            NavigationPage nav = root == null ? new NavigationPage() : new NavigationPage(root);
            nav.BarBackgroundColor = NordaLix.Design.BarColor;
            nav.BarTextColor = NordaLix.Design.BarTextColor;
            return nav;
        }
    }
}
