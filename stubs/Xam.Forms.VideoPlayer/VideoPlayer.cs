// Stand-in for the native video player view (Xam.Forms.VideoPlayer). There is no video hardware
// here: the view keeps its source, and the platform stand-in prints it.
using System;
using Xamarin.Forms;

namespace Xam.Forms.VideoPlayer
{
    public class VideoSource
    {
        public string Uri { get; private set; }

        public static VideoSource FromUri(string uri)
        {
            return new VideoSource { Uri = uri };
        }

        public override string ToString()
        {
            return Uri;
        }
    }

    public class VideoPlayer : View
    {
        public class PlayErrorEventArgs : EventArgs
        {
        }

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);

        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool AutoPlay { get; set; }

        public event EventHandler PlayCompletion;
        public event EventHandler<PlayErrorEventArgs> PlayError;

        /// <summary>Nothing plays here, so there is nothing to stop.</summary>
        public void Stop()
        {
        }
    }
}
