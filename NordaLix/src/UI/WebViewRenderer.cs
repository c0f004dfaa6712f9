/*
 * Opens an item's Link in a WebView that fills the page. Items with a blank link score 0;
 * otherwise the score is 10 when HandleLinks equals OPEN_WEBVIEW and 1 for any other link
 * handling.
 */
using NordaLix.Api;
using NordaLix.Utils;
using Xamarin.Forms;

namespace NordaLix.UI 
{
    public class WebViewRenderer : PageRenderer
    {
        public override long CanRender(Item item, long index)
        {
            if (StringUtils.Blank(item.Link)) return 0;
            return (item.HandleLinks == NordaLix.OPEN_WEBVIEW) ? 10 : 1;
        }

        public override View Render(Item item, Parent parent, Page page, Theme.Design design, long index)
        {
            var web = new WebView
            {
                Source = (WebViewSource)item.Link,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            return web;
        }
    }
}
