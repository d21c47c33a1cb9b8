// Stands in for Xamarin.Forms.Platform.Android's platform services, device info and system resources provider:
// the main thread is the Android main looper, timers are posted back to it, streams come over HTTP and the
// application's isolated store is the app's files folder.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android reads the night mode of the current
        /// configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                var stream = new MemoryStream();
                await response.Content.CopyToAsync(stream).ConfigureAwait(false);
                stream.Position = 0;
                return stream;
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        /// <summary>
        /// Only writes the address to standard error; Xamarin.Forms starts a view intent for it
        /// instead.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("[open] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Looper.MainLooper.PostDelayed(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => global::Android.App.ActivityThread.CurrentActivity?.Finish();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A fixed size capped at 360 by 40, whereas Xamarin.Forms measures the element's
            // native view; for example, constraints of 500 and infinity give 360 by 40.
            return new SizeRequest(new Size(Math.Min(widthConstraint, 360), Math.Min(heightConstraint, 40)));
        }
    }

    internal class AndroidTicker : Ticker
    {
        private Timer _timer;

        protected override void EnableTimer()
        {
            // Ticks come from a thread-pool timer every 16 ms, each posted to the main looper,
            // instead of following Android's animation frames.
            _timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed phone metrics here (a 1080 by 1920 screen at scale 3, that is 360 by 640), where
        /// Xamarin.Forms reads the device's display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    internal class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = Device.Styles.TitleStyle,
                [Device.Styles.SubtitleStyleKey] = Device.Styles.SubtitleStyle,
                [Device.Styles.BodyStyleKey] = Device.Styles.BodyStyle,
                [Device.Styles.CaptionStyleKey] = Device.Styles.CaptionStyle,
                [Device.Styles.ListItemTextStyleKey] = Device.Styles.ListItemTextStyle,
                [Device.Styles.ListItemDetailTextStyleKey] = Device.Styles.ListItemDetailTextStyle
            };
        }
    }

    internal class IsolatedStorage : IIsolatedStorageFile
    {
        /// <summary>The app's files folder: under SYRIRIA_DATA_DIR when set, else the user's local data.</summary>
        private static string Root
        {
            get
            {
                var data = Environment.GetEnvironmentVariable("SYRIRIA_DATA_DIR");
                var folder = string.IsNullOrEmpty(data)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), global::Android.App.Application.Context.PackageName ?? "app", "files")
                    : Path.Combine(data, "files");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Path.Combine(Root, path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(Root, path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(Root, path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Path.Combine(Root, path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Path.Combine(Root, path), mode, access, share));
        }
    }
}
