/*
 * Builds the header for AppPublisher items: a fixed-width column, centred in a wrapper, that holds
 * the item's body text, rows of publisher buttons and then the excerpt. Creating an instance turns
 * off the shared static header mode, so HeaderRenderer places this header together with the
 * content in RenderAdditional instead of returning it from Render. CanRender claims only
 * AppPublisher items, at the base Priority.
 */
using NordaLix.Api;
using NordaLix.Api.iTunes;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public class PublisherHeaderRenderer : HeaderRenderer
    {
        public int Width { get; set; } = 320;
        public int Margin { get; set; } = 10;

        public PublisherHeaderRenderer()
        {
            // Static flag, so creating any instance switches every HeaderRenderer to combining
            // header and content in RenderAdditional.
            HeaderRenderer.StaticHeader = false;
        }

        public override long CanRender(Item item, long index)
        {
            return item is AppPublisher ? Priority : -1L;
        }

        public override View GetHeaderView(Item item, Parent parent, Page page, Design design)
        {
            StackLayout wrapper = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };

            StackLayout content = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = Width,
                BackgroundColor = Color.Transparent
            };

            wrapper.Children.Add(content);

            // Blank body text is skipped, so no empty label is added.
            if (!StringUtils.Blank(item.Body))
            {
                Label body = new Label()
                {
                    Text = item.Body,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent,
                    TextColor = design.TitleColor,
                    Margin = new Thickness(10, 10, 10, 10)
                };

                content.Children.Add(body);
            }

            if (item is AppPublisher)
            {
                AppPublisher publisher = (AppPublisher)item;
                // Buttons are laid out two per row. buttonWrapper is null before a row's first
                // button, which starts a new row, sits at the start and gets a right margin. The
                // second button sits at the end, gets a left margin and closes the row by
                // resetting buttonWrapper to null. For example, three buttons give rows [1, 2] and
                // [3], with the third alone at the start of its row.
                StackLayout buttonWrapper = null;
                foreach (var btn in publisher.Buttons)
                {
                    // Each entry's key is passed with the design to UIUtils.Button, and its value
                    // is subscribed to the button's Clicked event.
                    Button button = UIUtils.Button(btn.Key, design);
                    button.WidthRequest = 120;
                    button.Margin = buttonWrapper == null ? new Thickness(0, 0, Margin, 0) : new Thickness(Margin, 0, 0, 0);
                    button.HorizontalOptions = buttonWrapper == null ? LayoutOptions.StartAndExpand : LayoutOptions.EndAndExpand;
                    button.Clicked += btn.Value;

                    if (buttonWrapper == null)
                    {
                        buttonWrapper = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            Margin = new Thickness(0, Margin, Margin, Margin)
                        };
                        content.Children.Add(buttonWrapper);

                        buttonWrapper.Children.Add(button);
                    }
                    else
                    {
                        buttonWrapper.Children.Add(button);
                        buttonWrapper = null;
                    }
                }
            }

            // The excerpt comes after the buttons, start-aligned, with a smaller margin and no
            // bottom margin.
            if (!StringUtils.Blank(item.Excerpt))
            {
                Label excerpt = new Label()
                {
                    Text = item.Excerpt,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent,
                    TextColor = design.TitleColor,
                    Margin = new Thickness(5, 5, 5, 0)
                };

                content.Children.Add(excerpt);
            }

            return wrapper;
        }
    }
}
