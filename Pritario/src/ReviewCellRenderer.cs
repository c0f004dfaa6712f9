/*
 * Draws a compact list cell for review posts, with a poster image wrapped beside the title,
 * excerpt, star quality row and acceptability row. CanRender claims only posts that
 * Pritario.IsReview accepts. Render then builds the cell from NordaLix components and the Pritario
 * view helpers, casting the item to WordpressPost on the strength of that check.
 */
using NordaLix;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Api;
using NordaLix.Api.Wordpress;

using Xamarin.Forms;

// Review cell renderer for our small Review cells on the respective page
namespace Pritario {
	public class ReviewCellRenderer : IconCellRenderer {

		public ReviewCellRenderer () : base() {
			// 2.0 keeps the division in floating point, giving about 0.667; 2 / 3 would be integer
			// 0.
			ImageAspect = 2.0 / 3;
			BodyLines = 4;
			ImageWidth = 100;
			Height = 148;
		}
			
		/// <summary>
		/// Returns 3 for review posts and -1 to decline everything else.
		/// </summary>
		public override long CanRender (Item item, long index) {
			if (item is WordpressPost && Pritario.IsReview ((WordpressPost)item)) {
				return 3;
			}
			return -1;
		}

		// Build layout for a review cell
		public override View Render (Item item, Parent parent, Page page, Design design, long index) {
			// Get all data we need from the item given to us
			WordpressPost post = (WordpressPost)item;
			TextComponent text = new TextComponent (this, design) {
				Title = item.Title,
				Body = item.Body,
				TitleLines = TitleLines,
				BodyLines = BodyLines,
				Cell = true,
			};

			// The wrap gets the height inside the cell margins; with top and bottom margins of 8,
			// 148 leaves 132, while the outer CellComponent keeps the full 148.
			double cellheight = Height - design.CellMargin.Top - design.CellMargin.Bottom;

			ImageComponent image = new ImageComponent(this, design) {
				Url = item.Icon,
				Width = ImageWidth,
				AspectRatio = ImageAspect,
				Corners = Design.FROMDESIGN,
			};

			var layout = 
				new StackLayout {
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.StartAndExpand,
					BackgroundColor = Color.Transparent,
					Spacing = 0
				};
			// With zero spacing, text, quality and acceptability stack tightly in that order.
			layout.Children.Add (text.View);
			layout.Children.Add (Pritario.GetQuality (post));
			layout.Children.Add (Pritario.GetAcceptability (post));

			WrapComponent wrap = new WrapComponent (this, design) {
				Image = image,
                Body = new ViewComponent(this, design, layout),
				Height = cellheight,
			};

			return new CellComponent(this, design) {
				Child = wrap,
				Height = Height,
			}.View;
		}
	}
}
