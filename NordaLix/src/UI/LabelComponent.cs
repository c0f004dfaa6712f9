/*
 * Creates a label styled from the design's body colour, font and line height. A click on a link in
 * it is passed to NordaLix.Open with the click parameter as text, against the Parent.
 */
using Xamarin.Forms;
using NordaLix.UI.Theme;
using NordaLix.Xamarin;

namespace NordaLix.UI
{
    public class LabelComponent : Component
    {
        public Parent Parent { get; set; }

        public LabelComponent(Renderer renderer, Design design) : base(renderer, design)
        {
        }

        public override View CreateView()
        {
            AdvancedLabel label = new AdvancedLabel()
            {
                TextColor = Design.BodyColor,
                Font = Design.BodyFont,
                LineHeight = Design.LineHeight
            };

            label.LinkClicked += NordaLixEvent;

            return label;
        }

        private void NordaLixEvent(object sender, ClickedEventArgs e)
        {
            // Without a Parent set, link clicks are silently ignored.
            if (Parent != null) 
                NordaLix.Open(e.Parameter.ToString(), Parent, Design);
        }
    }
}
