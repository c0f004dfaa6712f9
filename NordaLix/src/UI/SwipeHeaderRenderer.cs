/*
 * Builds a header as a vertical stack of views on the design's body background, fitting each view
 * into a 16:9 aspect box. Subclasses supply the views by overriding GetSwipeViews, which returns
 * none by default.
 */
using NordaLix.Api;
using NordaLix.Api.YouTube;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

using System.Collections.Generic;

namespace NordaLix.UI 
{
    public abstract class SwipeHeaderRenderer : HeaderRenderer
    {
        public virtual List<View> GetSwipeViews(Item item, Theme.Design design)
        {
            return new List<View>();
        }

        public override View GetHeaderView(Item item, Parent parent, Page page, Theme.Design design)
        {
            var views = GetSwipeViews(item, design);
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = design.BodyBackgroundColor
            };
            // With the default empty list the header is an empty coloured stack rather than null.
            foreach (var view in views)
            {
                var aspect = new AspectView(view) {
                    AspectRatio = 16.0 / 9
                };
                stack.Children.Add(aspect.View);
            }
            return stack;
        }
    }
}
