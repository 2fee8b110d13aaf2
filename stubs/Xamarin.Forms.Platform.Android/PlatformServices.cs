// Stand-in for Xamarin.Forms.Platform.Android's platform services (the Android platform is not
// served here): the UI loop (BeginInvokeOnMainThread, timers and the animation ticker post to
// the SynchronizationContext that Forms.Init ran on), Android's named font sizes, text
// measured from its length and font size, the phone's display, the system styles, hashes,
// downloads and the app's private file store in the device folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AActivity = Android.App.Activity;
using AApplication = Android.App.Application;
using DisplayMetrics = Android.Util.DisplayMetrics;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Xamarin.Forms on Android reads the theme from the system's night mode; this stub always
        /// answers Light.
        /// </summary>
        static readonly HttpClient s_http = new HttpClient();
        static readonly HashSet<Timer> s_timers = new HashSet<Timer>();
        readonly SynchronizationContext _context;
        readonly int _threadId;

        public AndroidPlatformServices(SynchronizationContext context)
        {
            _context = context;
            _threadId = Thread.CurrentThread.ManagedThreadId;
        }

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != _threadId;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            _context.Post(_ => action(), null);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker(_context);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input)
        {
            using (var sha = SHA256.Create())
            {
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        /// <summary>Android's sizes for the named font sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>The app names no platform colours, and Android defines none by name.</summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            string package = AApplication.Context.PackageName;
            return new AppFileStore(Path.Combine(AApplication.DeviceFolder, "data", package, "files"));
        }

        /// <summary>
        /// Android's Device.OpenUri starts an activity to view the URI, but this stub only prints
        /// the URI to the console, so nothing opens.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Console.WriteLine("[device] view: " + uri);
        }

        /// <summary>
        /// Runs the callback on the UI loop after each interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _context.Post(__ =>
            {
                bool again = false;
                try
                {
                    again = callback();
                }
                finally
                {
                    if (again)
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        lock (s_timers)
                        {
                            s_timers.Remove(timer);
                        }
                        timer.Dispose();
                    }
                }
            }, null));
            lock (s_timers)
            {
                s_timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Finishes the top activity, as the person leaving the app.</summary>
        public void QuitApplication()
        {
            AActivity.Running.LastOrDefault()?.Finish();
        }

        /// <summary>
        /// The real platform measures the view's native Android widget, while this stub estimates a
        /// size from the element's text and font size (TextMeasure below), so sizes can differ from
        /// a phone's.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return TextMeasure.Measure(view, widthConstraint);
        }
    }

    /// <summary>
    /// Measures a native view from its text: about 0.55 em a character and 1.2 em a line, with
    /// Android's padding for entries and buttons; labels wrap to the width they are given.
    /// Views without text get a small square.
    /// </summary>
    internal static class TextMeasure
    {
        public static SizeRequest Measure(VisualElement view, double widthConstraint)
        {
            string text = TextOf(view);
            if (text == null)
            {
                double side = view is Image ? 24 : 40;
                return new SizeRequest(new Size(side, side));
            }
            var fontSizeProperty = view.GetType().GetProperty("FontSize", typeof(double));
            double fontSize = fontSizeProperty == null ? 14 : (double)fontSizeProperty.GetValue(view);
            if (fontSize <= 0)
            {
                fontSize = 14;
            }
            double charWidth = fontSize * 0.55;
            double lineHeight = fontSize * 1.2;
            double padX = 0;
            double padY = 0;
            if (view is Entry || view is Editor || view is SearchBar || view is Picker)
            {
                padX = 4;
                padY = 10;
            }
            else if (view is Button)
            {
                padX = 16;
                padY = 12;
            }

            string[] paragraphs = text.Replace("\r\n", "\n").Split('\n');
            double textWidth = paragraphs.Max(p => p.Length) * charWidth;
            double available = double.IsInfinity(widthConstraint) || double.IsNaN(widthConstraint)
                ? textWidth
                : Math.Max(widthConstraint - 2 * padX, charWidth);
            int lines = 0;
            foreach (var paragraph in paragraphs)
            {
                lines += Math.Max(1, (int)Math.Ceiling(paragraph.Length * charWidth / Math.Max(available, charWidth)));
            }
            var size = new Size(Math.Min(textWidth, available) + 2 * padX, lines * lineHeight + 2 * padY);
            var minimum = new Size(Math.Min(charWidth, size.Width), lineHeight + 2 * padY);
            return new SizeRequest(size, minimum);
        }

        static string TextOf(VisualElement view)
        {
            var label = view as Label;
            if (label != null)
            {
                return label.FormattedText?.ToString() ?? label.Text ?? "";
            }
            var entry = view as Entry;
            if (entry != null)
            {
                return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder ?? "" : entry.Text;
            }
            var editor = view as Editor;
            if (editor != null)
            {
                return string.IsNullOrEmpty(editor.Text) ? editor.Placeholder ?? "" : editor.Text;
            }
            PropertyInfo textProperty = view.GetType().GetProperties().FirstOrDefault(p => p.Name == "Text" && p.PropertyType == typeof(string));
            return textProperty == null ? null : (string)textProperty.GetValue(view) ?? "";
        }
    }

    /// <summary>Animation frames about 60 times a second, each on the UI loop.</summary>
    internal sealed class AndroidTicker : Ticker
    {
        readonly SynchronizationContext _context;
        Timer _timer;
        int _posted;

        public AndroidTicker(SynchronizationContext context)
        {
            _context = context;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => Tick(), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }

        void Tick()
        {
            // One frame waits on the loop at a time, so a busy loop is not flooded.
            if (Interlocked.Exchange(ref _posted, 1) == 0)
            {
                _context.Post(_ =>
                {
                    Interlocked.Exchange(ref _posted, 0);
                    SendSignals(-1);
                }, null);
            }
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// All four values are read once, when the object is built, so neither the screen size nor
        /// the orientation follows a later rotation the way a phone's would.
        /// </summary>
        public AndroidDeviceInfo(DisplayMetrics metrics)
        {
            PixelScreenSize = new Size(metrics.WidthPixels, metrics.HeightPixels);
            ScaledScreenSize = new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            ScalingFactor = metrics.Density;
            CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
        }

        public override Size PixelScreenSize { get; }

        public override Size ScaledScreenSize { get; }

        public override double ScalingFactor { get; }
    }

    /// <summary>The system text styles that Device.Styles names, at Android's sizes.</summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14),
            };
        }

        static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }

    /// <summary>The app's private files: DEVICE/data/PACKAGE/files.</summary>
    internal sealed class AppFileStore : IIsolatedStorageFile
    {
        readonly string _root;

        public AppFileStore(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path)
        {
            return Path.Combine(_root, path.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
