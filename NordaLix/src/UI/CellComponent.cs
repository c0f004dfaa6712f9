using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// Frames the child as a cell: the design's cell margin inside, its cell background, and
    /// Height (margin included) when above 0.
    /// </summary>
    public class CellComponent : Component
    {
        public Component Child { get; set; }
        public double Height { get; set; }

        public CellComponent(Renderer renderer, Design design) : base(renderer, design)
        {
        }

        public override View CreateView()
        {
            Frame frame = Box(Child.View, Design.CellMargin, Design.CellBackgroundColor, 0);
            // A frame's height request leaves out its padding.
            if (Height > 0) frame.HeightRequest = Height - Design.CellMargin.VerticalThickness;
            return frame;
        }
    }
}
