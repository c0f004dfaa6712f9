// Stand-in for the native video player view (Xam.Forms.VideoPlayer). There is no video hardware
// here: the view keeps its source and playing state, and the platform stand-in prints the source.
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
            public PlayErrorEventArgs(string message)
            {
                Message = message;
            }

            public string Message { get; }
        }

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);

        public VideoSource Source
        {
            get { return (VideoSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool AutoPlay { get; set; }

        public bool IsPlaying { get; private set; }

        public event EventHandler PlayCompletion;
        public event EventHandler<PlayErrorEventArgs> PlayError;

        public void Play()
        {
            if (Source == null || string.IsNullOrEmpty(Source.Uri))
            {
                PlayError?.Invoke(this, new PlayErrorEventArgs("No source"));
                return;
            }
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void Complete()
        {
            IsPlaying = false;
            PlayCompletion?.Invoke(this, EventArgs.Empty);
        }
    }
}
