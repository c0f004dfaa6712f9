/*
 * Builds the header and content of a single-item page. The header is chosen in this order: an
 * inline video for YouTube or Vimeo items with HasRaw set, then a web embed when EmbedUrl is set,
 * then a 16:9 image, otherwise none. The content stacks the title, an optional tappable owner, the
 * date and the body according to the design's PageBody level. That stack is wrapped in view, wrap
 * and cell components. Items that are not single get null for both header and content.
 */
using System.Threading.Tasks;
using NordaLix.Api;
using NordaLix.Api.Vimeo;
using NordaLix.Api.YouTube;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xam.Forms.VideoPlayer;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI 
{
    public class SimpleHeaderRenderer : HeaderRenderer
    {
        /// <summary>
        /// FROMDESIGN means GetHyperlink uses the design's setting; any other value overrides it.
        /// </summary>
        public long Hyperlink = FROMDESIGN;

        /// <summary>
        /// Set by GetHeaderView when it builds a video header, and read by SetSource, which fills
        /// in its source.
        /// </summary>
        public VideoComponent Video;

        /// <summary>
        /// Static and so shared by all instances: every embed web view created afterwards takes
        /// this mode.
        /// </summary>
        public static int WebViewMode = AdvancedWebView.DOMAIN;

        public static AspectFrame GetEmbed(string embed, Theme.Design design)
        {
            var web = new AdvancedWebView
            {
                Source = new HtmlWebViewSource()
                {
                    Html = embed.Wrap(design.BodyBackgroundColor),
                },
                BackgroundColor = Color.Transparent,
                AllowScroll = false,
                Mode = WebViewMode
            };
            // Each embed replaces NordaLix.CurrentWebView, so it refers to the most recently built
            // embed.
            NordaLix.CurrentWebView = web;
            return web.AspectFrame();
        }

        /// <summary>
        /// Loads the embed URL itself rather than markup, and records that URL as Original.
        /// </summary>
        public static AspectFrame GetEmbed(string url, string embed, Theme.Design design)
        {
            var web = new AdvancedWebView
            {
                Source = (WebViewSource)url,
                BackgroundColor = Color.Transparent,
                AllowScroll = false,
                Mode = WebViewMode,
                Original = url
            };
            NordaLix.CurrentWebView = web;
            return web.AspectFrame();
        }
        public async Task<bool> SetSource(Item item)
        {
            // Loads optional data first, then prefers the stream URL over the file URL; with
            // neither, Video keeps its previous source. Always reports true.
            await item.LoadOptional();
            if (item.StreamUrl != null)
            {
                Video.Source = VideoSource.FromUri(item.StreamUrl);
            }
            else if (item.FileUrl != null)
            {
                Video.Source = VideoSource.FromUri(item.FileUrl);
            }
            return true;
        }

        public override View GetHeaderView(Item item, Parent parent, Page page, Theme.Design design)
        {
            if (item.IsSingle && item.HasRaw) {
                if (item is YouTubeVideo || item is VimeoVideo) {
                    // At 16:9 a full width of 360 gives a height of about
                    // 202.5. Width 0 means fill the available width.
                    Video = new VideoComponent(this, design)
                    {
                        AspectRatio = 16.0 / 9,
                        Width = 0,
                        Thumbnail = item.Image,
                        Navigation = parent.Navigation
                    };
                    // The view is returned at once, and the source arrives later through the
                    // VideoComponent setter when SetSource completes.
                    SetSource(item);
                    return Video.View;
                }
            }
            if (item.IsSingle && !StringUtils.Blank(item.EmbedUrl)) {
                // Off Android the embed loads from its URL; on Android the embed markup is
                // rendered in place, wrapped with the body background colour.
                return (!PlatformUtilsInterface.IsAndroid()) ? GetEmbed(item.EmbedUrl, item.Embed, design) : GetEmbed(item.Embed, design);
            } 
            if (item.IsSingle && !StringUtils.Blank(item.Image)) {
                var img = new ImageComponent(this, design)
                {
                    Url = item.Image,
                    AspectRatio = 16.0 / 9,
                    Width = 0,
                    Corners = 0
                };
                return img.View;
            }
            return null;
        }
        public long GetHyperlink(Theme.Design design)
        {
            return (Hyperlink == Theme.Design.FROMDESIGN) ? design.Hyperlink : Hyperlink;
        }
        public override View GetContentView(Item item, Parent parent, Page page, Theme.Design design)
        {
            if (item.IsSingle) {
                var txt = new global::Xamarin.Forms.Label
                {
                    Text = TextComponent.GetTitle(item.Title, design),
                    TextColor = design.TitleColor,
                    Font = design.TitleFont,
                    FontFamily = design.TitleFontFamily
                };
                var stack = new StackLayout();
                stack.Children.Add(txt);

                // Relies on the PageBody levels being ordered, so OWNER and the levels above it
                // show the owner.
                if (design.PageBody >= OWNER)
                {
                    if (item.Owner != null && !StringUtils.Blank(item.Owner.Title))
                    {
                        var own = new Label
                        {
                            Text = item.Owner.Title,
                            TextColor = design.BodyColor,
                            Font = design.BodyFont,
                            FontFamily = design.BodyFontFamily
                        };
                        var ownerTap = new TapGestureRecognizer();
                        // Tapping the owner name opens the owner through the parent.
                        ownerTap.Tapped += (s, e) =>
                        {
                            parent.Open(item.Owner);
                        };
                        own.GestureRecognizers.Add(ownerTap);
                        stack.Children.Add(own);
                    }
                }
                if (design.PageBody >= OWNERDATE) {
                    // A default DateTime counts as unknown and adds no date label.
                    var created = item.Created != default(System.DateTime) ? item.Created.FormatMedium() : "";
                    if (!StringUtils.Blank(created))
                    {
                        var lbl = new global::Xamarin.Forms.Label
                        {
                            Text = created,
                            TextColor = design.BodyColor,
                            Font = design.BodyFont,
                            FontFamily = design.BodyFontFamily
                        };
                        stack.Children.Add(lbl);
                    }
                }
                // Unlike the owner and date checks, the body appears only at exactly DESCRIPTION
                // or ALL.
                if (design.PageBody == DESCRIPTION || design.PageBody == ALL) {
                    var lblComp = new LabelComponent(this, design)
                    {
                        Parent = parent
                    };
                    var desc = (AdvancedLabel)lblComp.CreateView();
                    desc.Font = design.BodyFont;
                    desc.FontFamily = design.BodyFontFamily;

                    // When hyperlinks resolve to YES the body is set as HTML text; any other value
                    // shows it as plain text.
                    if (GetHyperlink(design) == Theme.Design.YES) {
                        desc.HtmlText = item.Body;
                    } else {
                        desc.Text = item.Body;
                    }
                    stack.Children.Add(desc);
                }

                // The stack is wrapped in a view, wrap and cell component in turn, and the page
                // receives the cell's view.
                var view = new ViewComponent(this, design, stack);

                var wrap = new WrapComponent(this, design)
                {
                    Body = view
                };

                var cell = new CellComponent(this, design)
                {
                    Child = wrap
                };
                return cell.View;
            }
            return null;
        }
    }
}
