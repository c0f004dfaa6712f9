/*
 * Renders an item as a title-only cell: a blank frame with padding 10 holding one start-aligned,
 * vertically centred label in the design's title colour and cell title font.
 */
using NordaLix.Api;
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.UI 
{
    public class TextCellRenderer : CellRenderer
    {
        public override View Render(Item item, Parent parent, Page page, Theme.Design design, long index)
        {
            var frame = UIUtils.Blank();
            frame.Padding = 10;
            frame.HorizontalOptions = LayoutOptions.StartAndExpand;
            // Only the title is shown; no body, image or owner is rendered in this cell.
            frame.Content = new global::Xamarin.Forms.Label
            {
                Text = item.Title,
                TextColor = design.TitleColor,
                Font = design.CellTitleFont,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            return frame;
        }
    }
}
