/*
 * Builds a video view sized by an aspect frame. On Android it shows the thumbnail, or an empty
 * transparent frame, with a centred 30x30 play icon. A tap there pushes a modal FullScreenVideo
 * for the current Source. Elsewhere it embeds an autoplaying player inline. Source may be set
 * before or after CreateView, because the setter forwards it to the inline player once that
 * exists. Width and Height select the sizing mode, with Height defaulting to -1.
 */
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;


namespace NordaLix.UI 
{
    public class VideoComponent : Component
    {
        public string Thumbnail { get; set; }
        public double Width { get; set; }
        public double Height { get; set; } = -1;
        public double AspectRatio { get; set; }
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Backing store that is read at tap time on Android, so a source set after CreateView
        /// still reaches the full-screen page.
        /// </summary>
        Xam.Forms.VideoPlayer.VideoSource source;
        public Xam.Forms.VideoPlayer.VideoSource Source
        {
            get
            {
                return source;
            }
            set
            {
                this.source = value;
                if (Video != null) Video.Source = source;
            }
        }

        /// <summary>
        /// Null until CreateView runs off Android, which is why the Source setter checks it.
        /// </summary>
        Xam.Forms.VideoPlayer.VideoPlayer Video;

        global::Xamarin.Forms.View Content;

        public VideoComponent(Renderer renderer, Theme.Design design) : base(renderer, design)
        {

        }

        public override global::Xamarin.Forms.View CreateView()
        {
            if (Xamarin.PlatformUtilsInterface.IsAndroid()) {
                View view;
                if (Utils.StringUtils.Blank(Thumbnail)) {
                    view = new Frame
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.Transparent,
                        BorderColor = Color.Transparent
                    };
                } else {
                    view = new global::Xamarin.Forms.Image()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Source = NordaLix.GetImage(Thumbnail),
                        Aspect = Aspect.AspectFill,
                        BackgroundColor = Color.Transparent
                    };
                }
                var play = new global::Xamarin.Forms.Image
                {
                    WidthRequest = 30,
                    HeightRequest = 30,
                    Source = Utils.Resources.GetImage("play.png")
                };
                Content = new OverlayImage(view, play) {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    Navigation.PushModalAsync(new FullScreenVideo(this.Source)
                    {
                        BackgroundColor = Color.Black
                    });
                };
                Content.GestureRecognizers.Add(tap);
            } else {
                Video = new Xam.Forms.VideoPlayer.VideoPlayer()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.Transparent,
                    AutoPlay = true,
                    Source = Source
                };
                Content = Video;
            }
            var aspect = new AspectFrame()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
                Margin = 0,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                IsClippedToBounds = true,
                Content = Content
            };
            // A ratio of zero or below leaves the aspect view's ratio unchanged.
            if (AspectRatio > 0) aspect.AspectView.AspectRatio = AspectRatio;
            // Sizing modes are checked in order. Width 0 with a negative Height fills the full
            // width, and a negative Width with Height 0 fills the full height; without a ratio,
            // the content instead expands along the other axis. Next, a positive Width is fixed,
            // and failing that a positive Height is fixed. Other combinations set no size, for
            // example Width 0 with Height 0.
            if (Width == 0 && Height < 0) {
                aspect.AspectView.PercentageWidth = 100;
                if (AspectRatio == 0) Content.VerticalOptions = LayoutOptions.FillAndExpand;
            }
            else if (Width < 0 && Height == 0) {
                aspect.AspectView.PercentageHeight = 100;
                if (AspectRatio == 0) Content.HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            else if (Width > 0) {
                // Setting the minimum to the same fixed width keeps layout from shrinking the
                // frame below Width.
                aspect.WidthRequest = Width;
                aspect.MinimumWidthRequest = Width;
                aspect.AspectView.PercentageWidth = 100;
            }
            else if (Height > 0) {
                // A positive Height is a fixed height.
                aspect.HeightRequest = Height;
                aspect.MinimumHeightRequest = Height;
                aspect.AspectView.PercentageHeight = 100;
            }
            return aspect;
        }
    }
}
