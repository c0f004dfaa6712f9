using NordaLix.UI.Theme;
using NordaLix.Utils;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI
{
    /// <summary>
    /// An image from Url. Width 0 spans the full width; AspectRatio 0 keeps the image's own ratio;
    /// Corners FROMDESIGN takes the design's image corners.
    /// </summary>
    public class ImageComponent : Component
    {
        public string Url { get; set; }
        public double Width { get; set; }
        public double AspectRatio { get; set; }
        public float Corners { get; set; }

        public ImageComponent(Renderer renderer, Design design) : base(renderer, design)
        {
        }

        public override View CreateView()
        {
            var image = new Image
            {
                Source = NordaLix.GetImage(Url),
                Aspect = AspectRatio > 0 ? Aspect.AspectFill : Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            var corners = Corners == FROMDESIGN ? Design.ImageCorners : Corners;
            if (Width == 0 && AspectRatio > 0)
            {
                // A 16:9 ratio across a 360 wide parent gives a height of 202.5.
                AspectFrame frame = UIUtils.AspectFrame(image);
                frame.AspectView.AspectRatio = AspectRatio;
                frame.CornerRadius = corners;
                return frame;
            }
            Frame box = Box(image, 0, Color.Transparent, corners);
            if (Width > 0)
            {
                box.WidthRequest = Width;
                box.HorizontalOptions = LayoutOptions.Start;
                if (AspectRatio > 0) box.HeightRequest = Width / AspectRatio;
            }
            return box;
        }
    }
}
