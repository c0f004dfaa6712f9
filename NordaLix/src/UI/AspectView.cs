using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// Keeps View at AspectRatio (width / height) whenever it or its parent changes size. The size
    /// is PercentageHeight of the parent's height when that is above 0, else PercentageWidth of the
    /// parent's width: full width at 16:9 by default. The parent is the nearest visual ancestor,
    /// less its padding.
    /// </summary>
    public class AspectView
    {
        public View View { get; }

        double aspectratio = 16.0 / 9, percentagewidth = 100, percentageheight;
        public double AspectRatio { get { return aspectratio; } set { aspectratio = value; Update(); } }
        public double PercentageWidth { get { return percentagewidth; } set { percentagewidth = value; Update(); } }
        public double PercentageHeight { get { return percentageheight; } set { percentageheight = value; Update(); } }

        VisualElement parent;

        public AspectView(View view)
        {
            View = view;
            View.SizeChanged += (s, e) => Update();
            View.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "Parent") return;
                if (parent != null) parent.SizeChanged -= ParentSizeChanged;
                parent = View.Parent as VisualElement;
                if (parent != null) parent.SizeChanged += ParentSizeChanged;
                Update();
            };
        }

        void ParentSizeChanged(object sender, System.EventArgs e)
        {
            Update();
        }

        void Update()
        {
            Element ancestor = View.Parent;
            while (ancestor != null && !(ancestor is VisualElement)) ancestor = ancestor.Parent;
            var container = ancestor as VisualElement;
            if (container == null || AspectRatio <= 0) return;
            Thickness padding = (container as Layout)?.Padding ?? new Thickness(0);
            double width, height;
            if (PercentageHeight > 0)
            {
                height = (container.Height - padding.VerticalThickness - View.Margin.VerticalThickness) * PercentageHeight / 100;
                width = height * AspectRatio;
            }
            else
            {
                width = (container.Width - padding.HorizontalThickness - View.Margin.HorizontalThickness) * PercentageWidth / 100;
                height = width / AspectRatio;
            }
            if (width <= 0 || height <= 0) return;
            // A layout's size request leaves out its own padding.
            Thickness own = (View as Layout)?.Padding ?? new Thickness(0);
            View.WidthRequest = width - own.HorizontalThickness;
            View.HeightRequest = height - own.VerticalThickness;
        }
    }
}
