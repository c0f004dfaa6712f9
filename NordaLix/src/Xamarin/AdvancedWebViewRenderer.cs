/*
 * Android renderer for AdvancedWebView. When bound to an element, it stores itself in that
 * element's Renderer field so Pause and Resume can reach the native WebView. After every element
 * property change it reapplies the scroll restrictions and a transparent native background.
 */
using System;
using Android.Views;
using Android.Webkit;
using XFAndroidFullScreen.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: global::Xamarin.Forms.ExportRenderer(typeof(NordaLix.Xamarin.AdvancedWebView), typeof(NordaLix.Xamarin.AdvancedWebViewRenderer))]

namespace NordaLix.Xamarin
{

	public class AdvancedWebViewRenderer : FullScreenEnabledWebViewRenderer, IPlayPauseWebViewRenderer
	{

        public AdvancedWebViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Applied only when the element is exactly AdvancedWebView. Any exception is written
            // to the console and swallowed, so a property change cannot crash rendering.
            try
            {
                if (this.Control != null && Element != null && Element.GetType() == typeof(AdvancedWebView))
                {
                    InvalidateScrollState();
                    TransparentBackground();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("AdvancedWebViewRenderer.OnElementPropertyChanged " + ex.Message);
            }

        }

		protected override void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.WebView> e)
		{
			base.OnElementChanged(e);

            // Detaching clears the old element's link, so that element no longer forwards Pause
            // and Resume to this renderer.
            if (e.OldElement != null)
            {
                (e.OldElement as AdvancedWebView).Renderer = null;
            }

            if (e.NewElement != null)
            {
                (e.NewElement as AdvancedWebView).Renderer = this;
            }
		}
        
		protected void TransparentBackground() {
		    Control.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 0));
		}

        protected void InvalidateScrollState()
        {
            var view = (this.Element as AdvancedWebView);
            // The handler is removed before it may be added again, because this runs on every
            // property change and would otherwise stack subscriptions.
            this.Control.Touch -= HandleScrollTouch;
            if (!view.AllowScroll)
            {
                this.Control.VerticalScrollBarEnabled = false;
                this.Control.HorizontalScrollBarEnabled = false;
                // Blocking only Move events stops drag scrolling, while taps, made of down and up
                // events, still reach the page.
                this.Control.Touch += HandleScrollTouch;
                return;
            }

            this.Control.HorizontalScrollBarEnabled = false;
        }

        protected void HandleScrollTouch(object sender, Android.Views.View.TouchEventArgs touch)
        {
            touch.Handled = touch.Event.Action == MotionEventActions.Move;
        }

        public WebView GetWebView() {
			return this.Control;
        }

        public void Pause() {
            WebView wv = GetWebView();
            if (wv != null) {
                wv.OnPause();
            }
        }

        public void Resume() {
            WebView wv = GetWebView();
            if (wv != null) {
                wv.OnResume();
            }
        }

	}

    
}
