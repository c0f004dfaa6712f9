/*
 * A full-screen-capable web view that can confine navigation to its original page or that page's
 * host. It forwards Pause and Resume to its Android renderer once the renderer has attached
 * itself.
 */
using System;

using XFAndroidFullScreen.Controls;
using Xamarin.Forms;

namespace NordaLix.Xamarin
{

    public class AdvancedWebView : FullScreenEnabledWebView
    {

        public static int ANY = 0;
        public static int DOMAIN = 1;
        public static int URL = 2;

        public static String FILE = "file:///";

        public String Original;

        public bool AllowScroll { get; set; } = true;
        public bool TransparentBackground { get; set; }

		public bool AllowHorizontalScroll { get; set; } = true;

		public AdvancedWebViewRenderer Renderer; 

        public int Mode = ANY;

        public AdvancedWebView()
        {
            this.Navigating += CheckNavigating;
        }

        void CheckNavigating(object sender, WebNavigatingEventArgs e)
        {

            if (!(Mode > ANY && !e.Url.StartsWith(FILE))) {
                return;
            }

            if (Mode == URL && e.Url != Original)
            {
                e.Cancel = true;
                return;
            }

            if (Mode == DOMAIN)
            {

                Uri uri = new Uri(e.Url), origuri = new Uri(Original);
                if (uri.Host != origuri.Host)
                {
                    e.Cancel = true;
                }

            }
                       

        }

        public void Pause() {
            if (Renderer != null)
                Renderer.Pause();
        }

		public void Resume() {
			if (Renderer != null)
				Renderer.Resume();
		}

	}
}
