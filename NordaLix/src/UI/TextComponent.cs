/*
 * Builds a title stacked above a body. Each line limit and font comes first from the component's
 * own setting, and otherwise from the design's cell or page variant according to Cell. The title's
 * case follows the design's TitleCase. The body is either HTML in an AdvancedLabel whose link taps
 * open through PlatformUtilsInterface, or plain text with its tags stripped. A blank title or body
 * is left out, and the stack is wrapped by Box with the design's text margin, background and
 * corners.
 */
using System.Text.RegularExpressions;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI
{
    /// <summary>
    /// A title above a body. Lines and fonts left unset come from the design: the cell ones when
    /// Cell is true, the page ones otherwise. ALLLINES (0) means no line limit.
    /// </summary>
    public class TextComponent : Component
    {
        public string Title { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Any number other than FROMDESIGN is used as is; SetLines treats 0 or less as no limit.
        /// </summary>
        public int TitleLines { get; set; } = FROMDESIGN;
        public int BodyLines { get; set; } = FROMDESIGN;
        public bool Cell { get; set; }
        /// <summary>
        /// Shows the body as HTML whose links (and bare URLs) open when tapped.
        /// </summary>
        public bool Hyperlink { get; set; }
        /// <summary>
        /// A Font left at its default (IsDefault) falls back to the design's cell or page font.
        /// </summary>
        public Font TitleFont { get; set; }
        public Font BodyFont { get; set; }

        public TextComponent(Renderer renderer, Design design) : base(renderer, design)
        {
        }

        public static string GetTitle(string title, Design design)
        {
            // A null title stays null; any other TitleCase value leaves the title unchanged.
            if (design.TitleCase == LOWER) return title?.ToLower();
            if (design.TitleCase == UPPER) return title?.ToUpper();
            return title;
        }

        public override View CreateView()
        {
            var stack = new StackLayout { Spacing = 2, BackgroundColor = Color.Transparent };
            if (!StringUtils.Blank(Title))
            {
                var title = new Label
                {
                    Text = GetTitle(Title, Design),
                    TextColor = Design.TitleColor,
                    Font = !TitleFont.IsDefault ? TitleFont : Cell ? Design.CellTitleFont : Design.TitleFont,
                    TextDecorations = Design.TitleDecoration
                };
                // The font family has no per-component override: it is always the design's cell or
                // page title family.
                title.FontFamily = Cell ? Design.CellTitleFontFamily : Design.TitleFontFamily;
                SetLines(title, TitleLines != FROMDESIGN ? TitleLines : Cell ? Design.CellTitleLines : Design.TitleLines);
                stack.Children.Add(title);
            }
            if (!StringUtils.Blank(Body))
            {
                // The cast to AdvancedLabel further down depends on this same Hyperlink test,
                // which guarantees the body is one.
                Label body = Hyperlink ? new AdvancedLabel { LinkColor = Design.LinkColor, Decorations = Design.LinkDecoration } : new Label();
                body.TextColor = Design.BodyColor;
                body.Font = !BodyFont.IsDefault ? BodyFont : Cell ? Design.CellBodyFont : Design.BodyFont;
                // The body font family is the same for cells and pages.
                body.FontFamily = Design.BodyFontFamily;
                body.TextDecorations = Design.BodyDecoration;
                body.LineHeight = Design.LineHeight;
                SetLines(body, BodyLines != FROMDESIGN ? BodyLines : Cell ? Design.CellBodyLines : Design.BodyLines);
                // Without Hyperlink, every tag is removed with a lazy match, so "<b>Hi</b> you"
                // shows "Hi you"; entities such as &amp; are left as written.
                if (Hyperlink)
                {
                    ((AdvancedLabel)body).LinkClicked += (s, e) => PlatformUtilsInterface.OpenUrl(e.Parameter.ToString());
                    ((AdvancedLabel)body).HtmlText = Body;
                }
                else body.Text = Regex.Replace(Body, "<.*?>", "");
                stack.Children.Add(body);
            }
            return Box(stack, Design.TextMargin, Design.TextBackgroundColor, Design.TextCorners);
        }

        static void SetLines(Label label, int lines)
        {
            // A positive count cuts the text with an ellipsis after that many lines, e.g. 2 gives
            // two lines ending in "…". Zero or less sets MaxLines to -1, which Xamarin.Forms
            // treats as no limit, and wraps by word.
            label.MaxLines = lines > 0 ? lines : -1;
            label.LineBreakMode = lines > 0 ? LineBreakMode.TailTruncation : LineBreakMode.WordWrap;
        }
    }
}
