/*
 * Displays an item's Html in a WebView that fills the page, claiming items with non-blank Html at
 * the inherited Priority score. Fragments with no html tag are wrapped in a full document whose
 * head carries the Style sheet.
 */
using NordaLix.Api;
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public class HtmlRenderer : PageRenderer
    {
        public string Style { get; set; } = "* { font-family: sans-serif; }";

        public override long CanRender(Item item, long index)
        {
            if (StringUtils.Blank(item.Html)) return 0;
            return Priority;
        }

        public override View Render(Item item, Parent parent, Page page, Theme.Design design, long index)
        {
            var web = new WebView
            {
                Source = GetHtml(item),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            return web;
        }

        public virtual HtmlWebViewSource GetHtml(Item item) { 
            var html = item.Html;
            // The check is case-insensitive, so "<HTML>" also counts as a complete document, while
            // "<p>Hi</p>" gets the html, head, style and body wrapper.
            if (!html.ToLower().Contains("<html")) {
                html = "<html><head><style>" + Style + "</style></head><body>" + html + "</body></html>";
            }
            return new HtmlWebViewSource()
            {
                Html = html
            };
        }
    }
}
