/*
 * Plays one video source full screen with an autoplaying player that fills the page. While the
 * page is visible the Android status bar is hidden, and the page pops itself off the navigation
 * stack when playback finishes or fails. On disappearing it restores the status bar and stops the
 * player before the base handler runs.
 */
using NordaLix.Api;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Xam.Forms.VideoPlayer;
using Xamarin.Forms;
using static NordaLix.UI.Theme.Design;

namespace NordaLix.UI 
{
    public class FullScreenVideo : ContentPage
    {
        public Xam.Forms.VideoPlayer.VideoPlayer VideoPlayer { get; set; }

        public FullScreenVideo(VideoSource source)
        {
            this.VideoPlayer = new Xam.Forms.VideoPlayer.VideoPlayer()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                AutoPlay = true,
                Source = source
            };
            // Completion and error both lead to the same exit, so the page does not stay on a
            // finished or broken player.
            VideoPlayer.PlayCompletion += VideoPlayer_PlayCompletion;
            VideoPlayer.PlayError += VideoPlayer_PlayError;
            Content = VideoPlayer;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.Android) {
                DependencyService.Get<IStatusBar>().HideStatusBar();
            }
        }

        async void VideoPlayer_PlayCompletion(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void VideoPlayer_PlayError(object sender, Xam.Forms.VideoPlayer.VideoPlayer.PlayErrorEventArgs e)
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            if (global::Xamarin.Forms.Device.RuntimePlatform == global::Xamarin.Forms.Device.Android) {
                DependencyService.Get<IStatusBar>().ShowStatusBar();
            }
            // Stopping here ends playback whenever the page leaves, including back navigation that
            // bypasses the completion handler.
            VideoPlayer.Stop();
            base.OnDisappearing();
        }

        void VideoPlayer_BufferingStart(object sender, System.EventArgs e)
        {
            
        }

        void VideoPlayer_BufferingEnd(object sender, System.EventArgs e)
        {
            
        }
    }
}
