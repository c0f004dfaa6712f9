/*
 * Renders an item as one horizontal row. The row holds the item's icon, loaded through
 * NordaLix.GetImage and scaled into a square of ImageSize units, followed by its title in the
 * design's cell title font and colour. Both are centred vertically inside a transparent stack with
 * 10 units of padding.
 */
using NordaLix.Api;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xam.Forms.VideoPlayer;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI 
{
    /// <summary>
    /// List cell with a square icon of ImageSize units, followed by the title.
    /// </summary>
    public class SimpleCellRenderer : TextCellRenderer
    {
        /// <summary>
        /// Used for both the width and the height of the icon.
        /// </summary>
        public long ImageSize = 25;

        /// <summary>
        /// Only the item's Icon and Title, plus the design's title colour and cell title font, feed
        /// the row.
        /// </summary>
        public override View Render(Item item, Parent parent, Page page, Theme.Design design, long index)
        {
            var stack = new StackLayout
            {
                Padding = 10,
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            stack.Children.Add(new Image {
                Source = NordaLix.GetImage(item.Icon),
                WidthRequest = ImageSize,
                HeightRequest = ImageSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            });
            // The label is laid out after the icon, 5 units in from either side, and takes the
            // width that is left.
            stack.Children.Add(new Label
            {
                Text = item.Title,
                Margin = new Thickness(5, 0),
                TextColor = design.TitleColor,
                Font = design.CellTitleFont,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            });
            return stack;
        }
    }
}
