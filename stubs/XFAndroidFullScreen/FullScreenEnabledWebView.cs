// Stand-in for the XFAndroidFullScreen package: a Xamarin.Forms WebView whose Android renderer
// lets embedded videos go full screen. Here it is the plain WebView and the plain renderer.
using Xamarin.Forms.Platform.Android;

namespace XFAndroidFullScreen.Controls
{
    public class FullScreenEnabledWebView : Xamarin.Forms.WebView
    {
    }
}

namespace XFAndroidFullScreen.Droid.Renderers
{
    public class FullScreenEnabledWebViewRenderer : WebViewRenderer
    {
        public FullScreenEnabledWebViewRenderer(Android.Content.Context context) : base(context)
        {
        }
    }
}
