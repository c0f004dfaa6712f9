/*
 * Component whose view is supplied at construction; CreateView returns that view unchanged instead
 * of building one.
 */
using NordaLix.UI.Theme;
using Xamarin.Forms;
using NordaLix.Api;

namespace NordaLix.UI
{
    public class ViewComponent : Component
    {
        protected View External { get; set; }

        public ViewComponent(Renderer renderer, Design design, View view) : base(renderer, design)
        {
            External = view;
        }

        public override View CreateView()
        {
            return External;
        }
    }
}
