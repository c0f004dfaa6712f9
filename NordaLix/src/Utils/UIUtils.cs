/*
 * Factory helpers that return Xamarin.Forms views already styled: buttons in the design's colours,
 * borderless transparent frames, filled circles, and views centred in their parent.
 */
using NordaLix.UI;
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.Utils
{
    public static class UIUtils
    {
        public static Button Button(string text, Design design)
        {
            return new Button
            {
                Text = text,
                BackgroundColor = design.ButtonColor,
                TextColor = design.ButtonTextColor
            };
        }

        /// <summary>
        /// An empty transparent frame with no padding, border or shadow.
        /// </summary>
        public static Frame Blank()
        {
            return new Frame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
        }

        /// <summary>
        /// Puts the view in a blank clipping frame kept at 16:9 across the full width until its
        /// AspectView says otherwise.
        /// </summary>
        public static AspectFrame AspectFrame(this View view)
        {
            // IsClippedToBounds makes the frame cut off any part of the view that lies outside it;
            // the blank styling matches Blank().
            return new AspectFrame
            {
                Padding = 0,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                IsClippedToBounds = true,
                Content = view
            };
        }

        public static Frame Circle(double size, Color color)
        {
            // A corner radius of half the side turns the square into a circle, e.g. size 20 gives
            // radius 10. The border uses the fill colour, so no outline shows.
            return new Frame
            {
                WidthRequest = size,
                HeightRequest = size,
                CornerRadius = (float)(size / 2),
                Padding = 0,
                HasShadow = false,
                BackgroundColor = color,
                BorderColor = color
            };
        }

        public static View Center(View view)
        {
            // Changes the view's own layout options and returns the same view, so a call can wrap
            // an expression inline.
            view.HorizontalOptions = LayoutOptions.CenterAndExpand;
            view.VerticalOptions = LayoutOptions.CenterAndExpand;
            return view;
        }
    }
}
