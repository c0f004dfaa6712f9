using NordaLix.UI.Theme;
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// A piece of a rendered view. View is created from CreateView on first use and kept.
    /// </summary>
    public abstract class Component
    {
        public Renderer Renderer { get; set; }
        public Design Design { get; set; }

        View view;
        public View View { get { return view ?? (view = CreateView()); } }

        protected Component(Renderer renderer, Design design)
        {
            Renderer = renderer;
            Design = design;
        }

        public abstract View CreateView();

        /// <summary>
        /// A clipping frame with the given padding and corners; an unset colour stays transparent.
        /// </summary>
        protected static Frame Box(View content, Thickness padding, Color background, float corners)
        {
            Frame frame = UIUtils.Blank();
            frame.Content = content;
            frame.Padding = padding;
            frame.CornerRadius = corners;
            frame.IsClippedToBounds = true;
            if (!background.IsDefault) frame.BackgroundColor = background;
            return frame;
        }
    }
}
