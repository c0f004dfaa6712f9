/*
 * Lays out an optional image and an optional body component side by side, with the body filling
 * what the image leaves. The pair sits inside a Box with the design's wrap margin, background and
 * corners.
 */
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// The image beside the body, clipped to Height when it is above 0.
    /// </summary>
    public class WrapComponent : Component
    {
        public ImageComponent Image { get; set; }
        public Component Body { get; set; }
        public double Height { get; set; }

        public WrapComponent(Renderer renderer, Design design) : base(renderer, design)
        {
        }

        public override View CreateView()
        {
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, BackgroundColor = Color.Transparent };
            if (Image != null) stack.Children.Add(Image.View);
            if (Body != null)
            {
                Body.View.HorizontalOptions = LayoutOptions.FillAndExpand;
                stack.Children.Add(Body.View);
            }
            Frame frame = Box(stack, Design.WrapMargin, Design.WrapBackgroundColor, Design.WrapCorners);
            // Height counts the whole component including its margin, so the frame asks for Height
            // minus the vertical margin, e.g. 120 with 10 above and 10 below gives 100.
            if (Height > 0) frame.HeightRequest = Height - Design.WrapMargin.VerticalThickness;
            return frame;
        }
    }
}
