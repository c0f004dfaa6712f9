using Xamarin.Forms;
using NordaLix.Xamarin;

namespace NordaLix.UI
{
    /// <summary>
    /// A Parent backed by one navigation page: the first item opened is its root.
    /// </summary>
    public class NavParent : Parent
    {
        public CustomNavigationPage Navigator { get; set; }

        public override Page Page { get { return Navigator; } }
        public override INavigation Navigation { get { return Navigator.Navigation; } }

        public NavParent()
        {
            Navigator = new CustomNavigationPage()
            {
                BarBackgroundColor = NordaLix.Design.BarColor,
                BarTextColor = NordaLix.Design.BarTextColor,
                FontFamily = NordaLix.Design.BarFontFamily
            };
        }
    }
}
