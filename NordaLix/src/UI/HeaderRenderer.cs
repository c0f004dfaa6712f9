/*
 * Splits a renderer's output into a header view and a content view and decides where the header
 * goes. The static StaticHeader flag picks the path. When it is true, Render returns the header
 * alone and RenderAdditional returns only the content. When it is false, Render returns null and
 * RenderAdditional stacks the header above the content.
 */
using NordaLix.Api;
using NordaLix.UI.Theme;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public abstract class HeaderRenderer : ContentRenderer
    {
        /// <summary>
        /// Static, so one change affects every header renderer at once; PublisherHeaderRenderer's
        /// constructor sets it to false.
        /// </summary>
        public static bool StaticHeader { get; set; } = true;

        public override View Render(Item item, Parent parent, Page page, Design design, long index)
        {
            if (!StaticHeader)
                return null;

            return GetHeaderView(item, parent, page, design);
        }

        public override View RenderAdditional(Item item, Parent parent, Page page, Design design)
        {
            View content = GetContentView(item, parent, page, design);

            if (!StaticHeader)
            {
                View header = GetHeaderView(item, parent, page, design);

                // Either view may be null. When both exist they are stacked header first;
                // otherwise whichever one exists is returned, or null if neither does.
                if (header != null && content != null)
                {
                    StackLayout sl = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        Children = { header, content },
                        BackgroundColor = Color.Transparent
                    };

                    return sl;
                }
                else if (header != null)
                {
                    return header;
                }
                else
                {
                    return content;
                }
            }
            else
            {
                return content;
            }
        }

        public virtual View GetHeaderView(Item item, Parent parent, Page page, Design design)
        {
            return null;
        }

        public virtual View GetContentView(Item item, Parent parent, Page page, Design design)
        {
            return null;
        }
    }
}
