/*
 * Renders an item as a list cell with its icon beside the title and body text, sized from a base
 * height and an image width that grow by TabletScale on large devices.
 */
using NordaLix.Api;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public class IconCellRenderer : ImageCellRenderer
    {
        public float height = 100;
        protected float tabletscale = 1.5f;
        protected float imagewidth = 160;

        public IconCellRenderer() : base()
        {
            // Aspect 0 keeps Height unscaled even on tablets, since Height applies TabletScale
            // only for a positive aspect.
            this.ImageAspect = 0d;
        }

        /// <summary>
        /// E.g. height 100 with a positive aspect gives 150 on a large device and 100 on a phone.
        /// </summary>
        public virtual float Height { get { return height * (ImageAspect > 0 ? TabletScale : 1); } set { height = value; } }
        public float TabletScale { get { return (PlatformUtilsInterface.IsLarge() ? tabletscale : 1); } set { tabletscale = value; } }
        /// <summary>
        /// E.g. 160 on a phone, or 240 on a large device with the default scale.
        /// </summary>
        public virtual float ImageWidth { get { return TabletScale * imagewidth; } set { imagewidth = value; } }

        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            TextComponent text = new TextComponent(this, design)
            {
                Title = item.Title,
                Body = GetBody(item, design),
                TitleLines = TitleLines,
                BodyLines = BodyLines,
                Cell = true
            };

            ImageComponent image = new ImageComponent(this, design)
            {
                Url = item.Icon,
                Width = ImageWidth,
                AspectRatio = ImageAspect,
                Corners = Corners
            };

            // The wrap fits inside the cell's top and bottom margins, e.g. height 100 with margins
            // 8 and 8 leaves 84.
            WrapComponent wrap = new WrapComponent(this, design) { Image = image, Body = text, Height = Height - design.CellMargin.Top - design.CellMargin.Bottom };

            CellComponent cell = new CellComponent(this, design) { Child = wrap, Height = Height };

            return cell.View;
        }
    }
}
