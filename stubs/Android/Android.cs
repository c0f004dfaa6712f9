// Stand-in for the Android device API and Xamarin.Forms' Android platform types that NordaLix's
// AdvancedWebViewRenderer uses. There is no Android device here: the native WebView keeps its
// state (paused, scroll bars, touch handlers) so the renderer's work can be seen.
using System;
using System.ComponentModel;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
        }
    }
}

namespace Android.Views
{
    public enum MotionEventActions
    {
        Move = 2
    }

    public class MotionEvent
    {
        public MotionEventActions Action { get; }
    }

    public class View
    {
        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public View(Content.Context context)
        {
        }

        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Graphics.Color color)
        {
        }
    }
}

namespace Android.App
{
    /// <summary>The app's activity; the status bar follows its window's full-screen flag.</summary>
    public class Activity : Content.Context
    {
        public Views.Window Window { get; } = new Views.Window();
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
            Console.WriteLine("android window: flags " + Flags);
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
            Console.WriteLine("android window: flags " + Flags);
        }
    }
}

namespace Android.Webkit
{
    public class WebView : Views.View
    {
        public WebView(Content.Context context) : base(context)
        {
        }

        public bool IsPaused { get; private set; }

        public void OnPause()
        {
            IsPaused = true;
            Console.WriteLine("android webview: paused");
        }

        public void OnResume()
        {
            IsPaused = false;
            Console.WriteLine("android webview: resumed");
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : global::Xamarin.Forms.Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Forms' Android renderer of a WebView: creates the native view and follows the element.</summary>
    public class WebViewRenderer
    {
        public WebViewRenderer(global::Android.Content.Context context)
        {
            Context = context;
        }

        public global::Android.Content.Context Context { get; }
        public global::Android.Webkit.WebView Control { get; private set; }
        public global::Xamarin.Forms.WebView Element { get; private set; }

        /// <summary>As the platform does: hands the renderer its element, creating the native view
        /// first, and forwards the element's property changes.</summary>
        public void SetElement(global::Xamarin.Forms.VisualElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (global::Xamarin.Forms.WebView)element;
            if (Control == null && Element != null)
            {
                Control = new global::Android.Webkit.WebView(Context);
            }
            OnElementChanged(new ElementChangedEventArgs<global::Xamarin.Forms.WebView>(old, Element));
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
                OnElementPropertyChanged(Element, new PropertyChangedEventArgs(null));
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<global::Xamarin.Forms.WebView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Forms' Android platform attribute that registers a renderer for a view type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
