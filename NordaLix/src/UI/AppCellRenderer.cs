/*
 * Renders app entries as icon cells: Android apps and software-kind iTunes items score 3 and
 * everything else 0, with a 90-wide square image and the excerpt as body text.
 */
using NordaLix.Api;
using NordaLix.Api.Android;
using NordaLix.Api.iTunes;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI
{
    public class AppCellRenderer : IconCellRenderer
    {
        public float corners = 0;

        public AppCellRenderer() : base()
        {
            ImageWidth = 90;
        }

        public override long CanRender(Item item, long index)
        {
            return (item is AndroidApp || (item is iTunesItem && iTunes.MEDIA_SOFTWARE.Equals(((iTunesItem)item).GetKind()))) ? 3 : 0;
        }

        public override double ImageAspect
        {
            get { return 1; }
            set
            {
                this.imageaspect = value;
            }
        }

        public override float Corners  
        {
            // Since ImageAspect always reads 1 here, this yields ImageWidth times iTunes.CORNERS,
            // so the radius scales with the 90 default width.
            get { return (ImageAspect != 1 && ImageAspect != 0) ? corners : ImageWidth * iTunes.CORNERS; }
            set { corners = value; }
        }

        public override string GetBody(Item item, Theme.Design design) {
            return item.Excerpt;
        }
    }
}
