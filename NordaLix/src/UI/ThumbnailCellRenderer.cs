/*
 * Renders a cell as the item's icon, given Width 0 with its height set by ImageAspect and the
 * renderer's Corners, above a TextComponent in cell mode. That TextComponent's line limits come
 * from the renderer's TitleLines and BodyLines, and its body from GetBody. The two views are
 * stacked 5 units apart and wrapped by a CellComponent.
 */
using NordaLix.Api;
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// Cell with the icon across the full width at ImageAspect, and the title and body under it.
    /// </summary>
    public class ThumbnailCellRenderer : ImageCellRenderer
    {
        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            ImageComponent image = new ImageComponent(this, design)
            {
                Url = item.Icon,
                Width = 0,
                AspectRatio = ImageAspect,
                Corners = Corners
            };

            TextComponent text = new TextComponent(this, design)
            {
                Title = item.Title,
                Body = GetBody(item, design),
                TitleLines = TitleLines,
                BodyLines = BodyLines,
                Cell = true
            };

            var stack = new StackLayout { Spacing = 5, BackgroundColor = Color.Transparent, Children = { image.View, text.View } };

            // The plain stack is wrapped as a ViewComponent so that CellComponent can take it as
            // its Child.
            return new CellComponent(this, design) { Child = new ViewComponent(this, design, stack) }.View;
        }
    }
}
