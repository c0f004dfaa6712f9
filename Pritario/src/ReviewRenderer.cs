/*
 * Builds the review screen for WordPress posts that Pritario.IsReview accepts. GetSwipeViews
 * assembles the swipeable header pages: a poster panel with headline, quality, acceptability and
 * an optional ticket or rental button, then a content-rating grid, then one embedded media player.
 * On large screens the grid goes inside the poster panel, and the small-screen path adds it as its
 * own page instead, so PosterView and GetSwipeViews test IsLarge in step. GetContentView builds
 * the scrolling body from the in-brief or summary text, a content breakdown split at its headings,
 * and the post body. The static colors and the START/END markers are shared by all helpers and
 * instances.
 */
using System.Collections.Generic;
using NordaLix;
using NordaLix.Api;
using NordaLix.Api.Facebook;
using NordaLix.Api.SoundCloud;
using NordaLix.Api.Wordpress;
using NordaLix.Api.YouTube;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xamarin.Forms;

namespace Pritario {
    public class ReviewRenderer : SwipeHeaderRenderer {

        /// <summary>
        /// Background of the grid's header cells; public, static and writable, so a change affects
        /// every grid built afterwards.
        /// </summary>
        public static Color HeaderColor = Color.FromHex("#EEEEEE");
        /// <summary>
        /// Text color of the row labels in the grid's first column.
        /// </summary>
        public static Color RowColor = Color.FromHex("#333333");

        /// <summary>
        /// Marker wrapped around each heading found in AddContentView so the later scan can find
        /// where headings start and end with IndexOf. Text that already holds this string would be
        /// read as a heading too.
        /// </summary>
        public static string START = "<content>";
        public static string END = "</content>";

        public ReviewRenderer() {
            // StaticHeader is set through HeaderRenderer itself, so this is shared state rather
            // than per instance.
            HeaderRenderer.StaticHeader = false;
            Priority = 3;
        }

        /// <summary>
        /// Returns -1 to turn down any item that is not a WordpressPost or that IsReview rejects,
        /// and returns Priority (3) otherwise.
        /// </summary>
        public override long CanRender(Item item, long index) {
            if(!(item is WordpressPost post) || !Pritario.IsReview(post)) return -1;
            return Priority;
        }

        /// <summary>
        /// Adds one swipe page: a 2:3 poster at full height beside a column of headline, quality,
        /// acceptability and the purchase button, all in a full-width 16:9 frame.
        /// </summary>
        public void PosterView(Design design, WordpressPost post, List<View> views) {
            AspectImage image = new AspectImage { Source = NordaLix.NordaLix.GetImage(post.Image) };
            image.VerticalOptions = LayoutOptions.StartAndExpand;
            image.HorizontalOptions = LayoutOptions.Start;
            image.AspectView.AspectRatio = 2.0 / 3;
            image.AspectView.PercentageHeight = 100;

            // A blank headline gives an empty label; otherwise it is upper-cased and quoted, so
            // great fun shows as "GREAT FUN".
            string headline = (string)post.GetMeta(Pritario.HEADLINE);
            Label headlineText = new Label {
                Text = StringUtils.Blank(headline) ? "" : "\"" + headline.ToUpper() + "\"",
                TextColor = Color.FromHex("#444444"),
                FontAttributes = FontAttributes.Italic
            };

            bool inTheaters = Pritario.InTheaters(post);
            string rental = Pritario.RentBuy(post);

            // A blank placeholder lets the Children list below stay the same whether or not a
            // button exists. A button appears only when RentBuy gives a non-blank link, and
            // InTheaters picks its caption.
            View rentalButton = UIUtils.Blank();
            if(!StringUtils.Blank(rental)) {
                Button rentalButtonReal = UIUtils.Button(inTheaters ? "Buy Tickets" : "Rent | Buy", design);
                rentalButtonReal.Clicked += async (sender, args) => { PlatformUtilsInterface.OpenUrl(rental); };
                rentalButton = rentalButtonReal;
            }

            StackLayout headerLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = design.CellMargin,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { headlineText, Pritario.GetQuality(post), Pritario.GetAcceptability(post), rentalButton }
            };

            // On large screens the table is added inside this column; GetSwipeViews checks the
            // same condition to skip adding it again as a separate page.
            if(PlatformUtilsInterface.IsLarge()) ContentTable(post, headerLayout);

            StackLayout layout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { image, headerLayout }
            };

            AspectFrame header = UIUtils.AspectFrame(layout);
            header.AspectView.PercentageWidth = 100;
            header.AspectView.AspectRatio = 16.0 / 9;
            views.Add(header);
        }

        /// <summary>
        /// Header cell: bold, small, centered text on HeaderColor with a 4-unit light gray bar
        /// under it.
        /// </summary>
        public View HeaderLabel(string text) {
            Label label = new Label {
                Text = text,
                Font = Font.BoldSystemFontOfSize(Device.GetNamedSize(NamedSize.Small, typeof(Label))),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            };
            StackLayout header = new StackLayout {
                BackgroundColor = HeaderColor,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Children = {
                    label,
                    new StackLayout {
                        Margin = new Thickness(0),
                        HeightRequest = 4,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.End,
                        BackgroundColor = Color.LightGray
                    }
                }
            };
            return header;
        }

        /// <summary>
        /// Row label in RowColor; GridCell adds the 1-unit divider under it.
        /// </summary>
        public View ColumnLabel(string text) {
            Label label = new Label {
                TextColor = RowColor,
                Text = text,
                Font = Font.SystemFontOfSize(Device.GetNamedSize(NamedSize.Small, typeof(Label))),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            return GridCell(label);
        }

        public View ContentCell(bool active, int index) {
            // A 14-unit circle in the level's color when active, dark gray otherwise; index must
            // be a valid position in CONTENT_COLORS.
            Frame circle = UIUtils.Circle(14, active ? Pritario.CONTENT_COLORS[index] : Color.DarkGray);

            StackLayout cell = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { UIUtils.Center(circle) }
            };
            return GridCell(cell);
        }

        /// <summary>
        /// Stacks the view over a 1-unit light gray line that serves as the row divider.
        /// </summary>
        public View GridCell(View view) {
            StackLayout cell = new StackLayout {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Children = {
                    view,
                    new StackLayout {
                        Margin = new Thickness(0),
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.End,
                        BackgroundColor = Color.LightGray
                    }
                }
            };
            return cell;
        }

        /// <summary>
        /// Both overloads add the table only when the LANGUAGE meta is non-blank. This one nests it
        /// in the poster column with a 5-unit right margin.
        /// </summary>
        public void ContentTable(WordpressPost post, StackLayout view) {
            if(!StringUtils.Blank((string)post.GetMeta(Pritario.LANGUAGE))) {
                View table = ContentTable(post);
                table.Margin = new Thickness(0, 0, 5, 0);
                view.Children.Add(table);
            }
        }

        public void ContentTable(WordpressPost post, List<View> views) {
            if(!StringUtils.Blank((string)post.GetMeta(Pritario.LANGUAGE))) views.Add(ContentTable(post));
        }

        /// <summary>
        /// Five star-sized rows (a header and four categories) and five columns, the first 1.2
        /// times wider to fit the row labels.
        /// </summary>
        public View ContentTable(WordpressPost post) {
            Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grid.Children.Add(HeaderLabel(" "), 0, 0);
            grid.Children.Add(HeaderLabel("None"), 1, 0);
            grid.Children.Add(HeaderLabel("Light"), 2, 0);
            grid.Children.Add(HeaderLabel("Moderate"), 3, 0);
            grid.Children.Add(HeaderLabel("Heavy"), 4, 0);

            grid.Children.Add(ColumnLabel("Language"), 0, 1);
            grid.Children.Add(ColumnLabel("Violence"), 0, 2);
            grid.Children.Add(ColumnLabel("Sex"), 0, 3);
            grid.Children.Add(ColumnLabel("Nudity"), 0, 4);

            // CONTENT_TYPES[i] fills row i+1 and CONTENT_COLORS[j] fills column j+1, beside the
            // fixed labels above. Only the cell whose column index equals ContentScore(value) is
            // colored: a score of 2 lights the Moderate column. A score outside the color range
            // leaves the whole row gray.
            for(int i = 0; i < Pritario.CONTENT_TYPES.Length; i++) {
                string key = Pritario.CONTENT_TYPES[i];
                string value = (string)post.GetMeta(key);
                for(int j = 0; j < Pritario.CONTENT_COLORS.Length; j++) {
                    bool active = Pritario.ContentScore(value) == j;
                    grid.Children.Add(ContentCell(active, j), j + 1, i + 1);
                }
            }
            // The grid gets the same full-width 16:9 frame as the poster page.
            AspectFrame tableFrame = UIUtils.AspectFrame(grid);
            tableFrame.AspectView.PercentageWidth = 100;
            tableFrame.AspectView.AspectRatio = 16.0 / 9;
            return tableFrame;
        }

        /// <summary>
        /// Adds at most one embed, trying YouTube, then Facebook, then SoundCloud. If all three are
        /// blank, nothing is added.
        /// </summary>
        public void MediaView(Design design, Item item, List<View> views) {
            string youtube = (string)item.GetMeta(Pritario.YOUTUBE);
            string facebook = (string)item.GetMeta(Pritario.FACEBOOK);
            string soundCloud = (string)item.GetMeta(Pritario.SOUNDCLOUD);
            if(!StringUtils.Blank(youtube)) {
                YouTubeVideo video = new YouTubeVideo(youtube);
                views.Add(SimpleHeaderRenderer.GetEmbed(video.Embed, design));
            } else if(!StringUtils.Blank(facebook)) {
                views.Add(SimpleHeaderRenderer.GetEmbed(HtmlUtils.Iframe(Facebook.GetVideoEmbedUrl(facebook)), design));
            } else if(!StringUtils.Blank(soundCloud)) {
                views.Add(SimpleHeaderRenderer.GetEmbed(HtmlUtils.Iframe(SoundCloud.GetEmbedUrl(soundCloud)), design));
            }
        }

        public override List<View> GetSwipeViews(Item item, Design design) {
            // The direct cast relies on CanRender having accepted only WordpressPost items.
            WordpressPost post = (WordpressPost)item;
            List<View> views = new List<View>();

            PosterView(design, post, views);
            // The page order is poster, then the table (only on small screens), then media.
            if(!PlatformUtilsInterface.IsLarge()) ContentTable(post, views);
            MediaView(design, item, views);

            return views;
        }

        public void AddView(Design design, StackLayout stack, Item item, string title, string meta) {
            // Writes the raw meta value to the console before the lookup is repeated for display.
            System.Console.WriteLine((string)item.GetMeta(meta));
            AddView(design, stack, title, (string)item.GetMeta(meta));
        }

        public void AddView(Design design, StackLayout stack, string title, string content) {
            // Sections with null or blank content are left out of the stack entirely.
            if(content != null && !StringUtils.Blank(content)) {
                TextComponent component = CreateText(design, title, content);
                stack.Children.Add(component.View);
            }
        }

        public TextComponent CreateText(Design design, string title, string content) {
            // The colon is appended here, HTML entities in the content are decoded, and the title
            // is kept to one line.
            TextComponent component = new TextComponent(this, design) {
                Title = title + ":",
                Body = HtmlUtils.DecodeHtml(content),
                Hyperlink = true,
                TitleFont = design.TitleFont,
                BodyFont = design.BodyFont,
                TitleLines = 1
            };
            return component;
        }

        public void AddContentView(Design design, StackLayout stack, Item item, string title) {
            string content = (string)item.GetMeta(Pritario.CONTENT);
            // Only content holding "Violence:" is split into headings. Any other content,
            // including null or blank, goes to AddView under the given title.
            if(content != null && !StringUtils.Blank(content) && content.Contains("Violence:")) {
                // The section title goes in as its own entry with an empty body, and the heading
                // entries follow it.
                stack.Children.Add(CreateText(design, title, "").View);
                content = HtmlUtils.DecodeHtml(content);
                // In each group of alternative headings, only the first one present is wrapped,
                // and every occurrence of it is replaced. The check after each heading stops the
                // inner loop once one matches.
                foreach(List<string> headingGroup in Pritario.CONTENT_HEADINGS) {
                    bool wasFound = false;
                    foreach(string heading in headingGroup) {
                        string withColon = heading + ":";
                        if(content.Contains(withColon)) {
                            content = content.Replace(withColon, START + withColon + END);
                            wasFound = true;
                        }
                        if(wasFound) break;
                    }
                }
                int startIndex = 0;
                bool quit = false;
                // Each pass takes the next marked heading and treats the text up to the following
                // marker as its body. Text before the first marker is not shown. For example,
                // "<content>Violence:</content> A fight <content>Sex:</content> None" gives
                // heading "Violence:" with body "A fight." and then "Sex:" with "None.".
                while(!quit) {
                    int start = content.IndexOf(START, startIndex);
                    int end = content.IndexOf(END, start);
                    int nextStart = content.IndexOf(START, end);
                    if(nextStart >= 0) startIndex = nextStart;
                    else {
                        // With no later heading, the body runs to the end of the content.
                        nextStart = content.Length;
                        quit = true;
                    }
                    // The heading keeps its colon from the marked text, so unlike CreateText
                    // nothing is appended.
                    string heading = content.Substring(start + START.Length, end - (start + START.Length)).Trim();
                    string body = content.Substring(end + END.Length, nextStart - (end + END.Length)).Trim();
                    // A period is added when the body does not already end with one; empty bodies
                    // stay empty.
                    if(body.Length > 0) body += !body.Substring(body.Length - 1, 1).Equals(".") ? "." : "";
                    // Heading entries use the bold body font rather than the title font, which
                    // sets them apart from the section title above them.
                    TextComponent component = new TextComponent(this, design) {
                        Title = heading,
                        Body = body,
                        Hyperlink = true,
                        TitleFont = design.BodyFont.WithAttributes(FontAttributes.Bold),
                        BodyFont = design.BodyFont,
                    };
                    stack.Children.Add(component.View);
                }
            } else AddView(design, stack, title, content);
        }

        /// <summary>
        /// Body order: in-brief text (or the summary if it is blank), the content breakdown, then
        /// the full post body.
        /// </summary>
        public override View GetContentView(Item item, Parent parent, Page page, Design design) {
            StackLayout stack = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = design.CellMargin,
                BackgroundColor = design.BodyBackgroundColor
            };
            string subtitle = (string)item.GetMeta(Pritario.INBRIEF);
            if(StringUtils.Blank(subtitle)) subtitle = (string)item.GetMeta(Pritario.SUMMARY);
            AddView(design, stack, "What You Need To Know", subtitle);
            AddContentView(design, stack, item, "Content");
            AddView(design, stack, "More Detail", item.Body);
            return stack;
        }
    }
}
