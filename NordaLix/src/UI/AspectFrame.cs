using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// A frame kept at a ratio by its AspectView.
    /// </summary>
    public class AspectFrame : Frame
    {
        public AspectView AspectView { get; }

        public AspectFrame()
        {
            AspectView = new AspectView(this);
        }
    }
}
