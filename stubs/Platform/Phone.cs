// Stand-in for the phone: what Xamarin.Forms' platform (Forms.Init on Android or iOS) gives an app.
// There is no device here: the main thread is a queue that the Screen pumps, links handed to the
// browser are printed as `open <url>`, Application.Properties are kept in a file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public static class Phone
    {
        internal static readonly MainThread Main = new MainThread();
        internal static string PropertiesFile;
        static readonly StringBuilder log = new StringBuilder();

        public static string Platform { get; private set; }

        /// <summary>On Android, the app's one activity, which the host hands to the app.</summary>
        public static global::Android.App.Activity Activity { get; private set; }

        /// <summary>HTTP requests under way, which the Screen waits for as the phone's user does.</summary>
        internal static int Requests;

        static Phone()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        /// <summary>
        /// Screen size is fixed here by idiom (360×640 on a phone, 800×1280 on a tablet), whereas a
        /// real device reports the size of its own screen.
        /// </summary>
        internal static Size ScreenSize => Device.Idiom == TargetIdiom.Tablet ? new Size(800, 1280) : new Size(360, 640);

        /// <summary>What Forms.Init does: platform services, idiom, system resources, the properties store.</summary>
        public static void Init(string platform = "Android", string idiom = "Phone", string propertiesFile = null)
        {
            Platform = platform;
            Activity = platform == "Android" ? new global::Android.App.Activity() : null;
            PropertiesFile = propertiesFile ?? Path.Combine(Path.GetTempPath(), "phone-properties-" + Guid.NewGuid().ToString("N") + ".xml");
            Device.PlatformServices = new Services();
            Device.SetIdiom((TargetIdiom)Enum.Parse(typeof(TargetIdiom), idiom, true));
            Device.Info = new Info();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new Deserializer());
        }

        internal static void Print(string line)
        {
            lock (log) log.AppendLine(line);
        }

        internal static string TakePrinted()
        {
            lock (log)
            {
                var s = log.ToString();
                log.Clear();
                return s;
            }
        }
    }

    /// <summary>Counts the HTTP requests under way from the HTTP handler's diagnostic events.</summary>
    class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref Phone.Requests);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref Phone.Requests);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    /// <summary>The UI thread: work posted here runs when the Screen pumps; async void work is counted.</summary>
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        internal int Busy;

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref Busy);
        public override void OperationCompleted() => Interlocked.Decrement(ref Busy);

        internal bool RunOne(int milliseconds)
        {
            if (!queue.TryTake(out var work, milliseconds))
                return false;
            // An exception thrown by posted work is only printed, and the queue keeps running; on
            // a real device, an unhandled exception on the UI thread ends the app.
            try { work(); }
            catch (Exception e) { Phone.Print("error: " + e.Message); }
            return true;
        }
    }

    class Services : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();

        public bool IsInvokeRequired => SynchronizationContext.Current != Phone.Main;
        /// <summary>
        /// The theme is always Light in this stub, unlike a real device, which reports the user's
        /// light or dark system setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Phone.Platform;

        public void BeginInvokeOnMainThread(Action action) => Phone.Main.Post(_ => action(), null);
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
        public void OpenUriAction(Uri uri) => Phone.Print("open " + uri.OriginalString);
        public void QuitApplication() => Phone.Print("quit");

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 32;
                default: return 14;
            }
        }

        /// <summary>Fires on the main thread after the interval, again while the callback answers true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Main.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    lock (timers) { timers.Remove(timer); timer.Dispose(); }
            }, null));
            lock (timers) timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>A rough native size: text about half its font size wide per character, wrapped to the width.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) ? Phone.ScreenSize.Width : widthConstraint;
            switch (view)
            {
                case Label l:
                    var text = l.FormattedText?.ToString() ?? l.Text ?? "";
                    double size = l.FontSize > 0 ? l.FontSize : 14, letter = size / 2;
                    var lines = text.Split('\n').Sum(p => Math.Max(1, Math.Ceiling(p.Length * letter / width)));
                    return new SizeRequest(new Size(Math.Min(text.Split('\n').Max(p => p.Length) * letter, width), lines * size * 1.3));
                case Button b:
                    return new SizeRequest(new Size(Math.Min((b.Text ?? "").Length * b.FontSize / 2 + 32, width), b.FontSize * 1.3 + 24));
                case InputView _:
                    return new SizeRequest(new Size(width, 48));
                case Image _:
                    return new SizeRequest(new Size(100, 100));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
        }
    }

    /// <summary>Animation frames about 60 times a second, on the main thread.</summary>
    class PhoneTicker : Ticker
    {
        Timer timer;
        protected override void EnableTimer() => timer = new Timer(_ => Phone.Main.Post(__ => SendSignals(), null), null, 16, 16);
        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class Info : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);
        public override Size ScaledScreenSize => Phone.ScreenSize;
        /// <summary>
        /// The scaling factor is fixed at 2 here, so PixelScreenSize is always twice the scaled
        /// size; a real device derives both from its display density.
        /// </summary>
        public override double ScalingFactor => 2;
    }

    /// <summary>The device styles (Device.Styles) with their font sizes.</summary>
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            var sizes = new Dictionary<string, double>
            {
                [Device.Styles.TitleStyleKey] = 24, [Device.Styles.SubtitleStyleKey] = 16, [Device.Styles.BodyStyleKey] = 16,
                [Device.Styles.CaptionStyleKey] = 12, [Device.Styles.ListItemTextStyleKey] = 16, [Device.Styles.ListItemDetailTextStyleKey] = 14
            };
            foreach (var size in sizes)
                resources[size.Key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size.Value } } };
            return resources;
        }
    }

    /// <summary>Application.Properties in the run's file, written as Forms does (DataContract).</summary>
    class Deserializer : IDeserializer
    {
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = null;
            if (File.Exists(Phone.PropertiesFile) && new FileInfo(Phone.PropertiesFile).Length > 0)
                using (var stream = File.OpenRead(Phone.PropertiesFile))
                    properties = (IDictionary<string, object>)serializer.ReadObject(stream);
            return Task.FromResult(properties ?? new Dictionary<string, object>());
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            using (var stream = File.Create(Phone.PropertiesFile))
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    /// <summary>The app's own storage (used by Forms' image cache), a folder under the temp folder.</summary>
    class Store : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Path.GetTempPath(), "phone-store", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
