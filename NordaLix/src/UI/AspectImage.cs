using Xamarin.Forms;

namespace NordaLix.UI
{
    /// <summary>
    /// An image kept at a ratio by its AspectView.
    /// </summary>
    public class AspectImage : Image
    {
        public AspectView AspectView { get; }

        public AspectImage()
        {
            AspectView = new AspectView(this);
        }
    }
}
