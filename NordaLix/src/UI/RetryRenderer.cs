/*
 * Shows an error message with a tap prompt in place of an item's content. Tapping asks the parent
 * to refresh the same page and item using the wrapped Renderer.
 */
using NordaLix.UI.Theme;
using Xamarin.Forms;
using NordaLix.Api;

namespace NordaLix.UI
{
    public class RetryRenderer : PageRenderer
    {
        public Renderer Renderer;
        /// <summary>
        /// Default message; Render appends the retry prompt on a new line.
        /// </summary>
        public string Error = "An Error Occured";

        public RetryRenderer(Renderer renderer)
        {
            Renderer = renderer;
        }

        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            Label label = new Label()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = Error + "\nTap To Retry",
                TextColor = design.BodyColor,
                FontSize = design.BodyFont.FontSize,
                LineHeight = 1.3
            };

            StackLayout wrapper = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Children = { label },
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // The lambda captures parent, page, item and design from this Render call, so
                // every tap refreshes that same item with the stored Renderer.
                parent.Refresh(page, item, design, Renderer);
            };

            wrapper.GestureRecognizers.Add(tapGestureRecognizer);

            return wrapper;
        }
    }
}
