/*
 * Stacks an overlay image over a view. The view fills the layout. The overlay is centred at its
 * requested size or, when it has no positive width request, pinned at the top-left corner.
 */
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;


namespace NordaLix.UI
{
    public class OverlayImage : global::Xamarin.Forms.RelativeLayout
    {
        public OverlayImage(global::Xamarin.Forms.View view, global::Xamarin.Forms.Image overlay)
        {
            Children.Add(
                view,
                xConstraint: Constraint.Constant(0),
                yConstraint: Constraint.Constant(0),
                widthConstraint: Constraint.RelativeToParent((parent) => parent.Width),
                heightConstraint: Constraint.RelativeToParent((parent) => parent.Height)
            );
            if (overlay.WidthRequest > 0) {
                Children.Add(
                    overlay,
                    Constraint.RelativeToParent((parent) => (parent.Width * 0.5 - overlay.WidthRequest/2)),
                    Constraint.RelativeToParent((parent) => (parent.Height * 0.5 - overlay.HeightRequest/2)),
                    Constraint.Constant(overlay.WidthRequest),
                    Constraint.Constant(overlay.HeightRequest)
                 );
            } else Children.Add(overlay, Constraint.Constant(0), Constraint.Constant(0), null, null);
        }
    }
}
