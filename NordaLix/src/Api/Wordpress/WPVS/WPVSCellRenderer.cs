/*
 * Renders WPVSVideo cells and chooses their body text from a layout setting. CanRender accepts
 * only WPVSVideo items, at priority 10. GetBody starts from Summary, or from the design's CellBody
 * when Summary defers to the design. It then forces the description layout in some lists and
 * builds the text from owner, relative date and excerpt.
 */
using NordaLix.UI.Theme;
using NordaLix.UI;
using NordaLix.Utils;

namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSCellRenderer : global::NordaLix.UI.ThumbnailCellRenderer
  {
    public string ParentId;

    public WPVSCellRenderer() : base()
    {
      Priority = 10;
    }

    public override long CanRender(Item item, long index)
    {
      if (!(item is WPVSVideo))
      {
        // Any other item type scores 0, so this renderer is not chosen for it.
        return 0;

      }
      return Priority;
    }

    public override string GetBody(Item item, Design design)
    {
      var sharedlayout = (Summary == Design.FROMDESIGN) ? design.CellBody : Summary;

      // Inside the list whose id equals ParentId, or inside the item's own owner list, the layout
      // becomes DESCRIPTION, so only the excerpt is shown.
      if (item.Parent != null)
      {
        if (item.Parent.Id == ParentId)
        {
          sharedlayout = Design.DESCRIPTION;
        }
        else if (item.Owner != null && item.Parent.Id == item.Owner.Id)
        {
          sharedlayout = Design.DESCRIPTION;
        }
      }


      string owner = item.Owner != null ? item.Owner.Title : "";

      // A default DateTime (zero ticks) leaves the date text empty instead of formatting it.
      string created = item.Created.Ticks != 0 ? DateUtils.FormatRelative(item.Created) : "";

      if (sharedlayout == Design.NONE)
      {
        return "";
      }
      else if (sharedlayout == Design.PARENT)
      {
        if (item.Parent == null) return "";
        return item.Parent.Title;
      }
      else if (sharedlayout == Design.OWNER)
      {
        return owner;
      }
      else if (sharedlayout == Design.OWNERDATE)
      {
        return owner + "\n" + created;
      }
      else if (sharedlayout == Design.DESCRIPTION)
      {
        return item.Excerpt;
      }
      else
      {
        // Any unlisted layout joins owner, date and excerpt on three lines. Empty parts still
        // leave their line breaks.
        return owner + "\n" + created + "\n" + item.Excerpt;
      }

    }
  }
}
