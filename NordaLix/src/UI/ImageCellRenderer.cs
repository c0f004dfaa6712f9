/*
 * Base for cells with an image. It holds the image fill, the aspect (16:9 by default), the line
 * counts, the summary mode and the corner radius. It also builds the cell's body text from the
 * item according to the summary mode.
 */
using NordaLix.Api;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xam.Forms.VideoPlayer;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI 
{
    public abstract class ImageCellRenderer : CellRenderer
    {
        public virtual Aspect ImageFill { get; set; } = Aspect.AspectFill;

        protected double imageaspect = 16.0 / 9;

        public virtual double ImageAspect {
            get { return this.imageaspect; }
            set
            {
                this.imageaspect = value;
            }
        }
        public virtual int TitleLines { get; set; } = FROMDESIGN;
        public virtual int BodyLines { get; set; } = FROMDESIGN;
        public virtual int Summary { get; set; } = FROMDESIGN;
        public virtual float Corners { get; set; }
        public virtual string GetBody(Item item, Theme.Design design) {
            // Takes the design's CellBody when Summary is FROMDESIGN, then picks the text:
            // nothing, the parent title, the owner, the owner and relative date, or the excerpt.
            // Any other mode joins owner, date and excerpt on three lines, leaving a line blank
            // where the owner or date is missing.
            var summary = (Summary == Theme.Design.FROMDESIGN) ? design.CellBody : Summary;
            var owner = (item.Owner != null) ? item.Owner.Title : "";
            var created = item.Created != default(System.DateTime) ? item.Created.FormatRelative() : "";
            if (summary == NONE) {
                return "";
            }
            if (summary == PARENT) {
                if (item.Parent == null) return "";
                return item.Parent.Title;
            }
            if (summary == OWNER) {
                return owner;
            }
            if (summary == OWNERDATE) {
                return owner + "\n" + created;
            }
            if (summary == DESCRIPTION) {
                return item.Excerpt;
            }
            return owner + "\n" + created + "\n" + item.Excerpt;
        }
    }
}
