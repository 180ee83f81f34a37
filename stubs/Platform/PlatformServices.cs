// Part of the stand-in phone (see Phone.cs): what Xamarin.Forms asks of a platform.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.OnUiThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android follows the device's day or night
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Phone.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // An error status still yields the response body here, whereas Xamarin.Forms on
            // Android returns null for a response that is not a success.
            var response = await new HttpClient().GetAsync(uri, cancellationToken);
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new Storage();

        /// <summary>
        /// Xamarin.Forms on Android hands the URI to another app to open; here it is only reported
        /// on the phone's event list.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.Report("opened outside: " + uri.OriginalString, uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Phone.Quit();

        // The screen has no fonts: a text takes 8 units a character on 20-unit lines.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
            double width = Math.Max(40, Math.Min(text.Length * 8, double.IsInfinity(widthConstraint) ? 1000 : widthConstraint));
            double lines = Math.Max(1, Math.Ceiling(text.Length * 8 / width));
            return new SizeRequest(new Size(width, 20 * lines));
        }

        class PhoneTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>The app's isolated storage (Xamarin.Forms keeps its image cache there): a folder of the phone.</summary>
    class Storage : IIsolatedStorageFile
    {
        static string PathOf(string path) => Path.Combine(Phone.Folder, "isolated", path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(PathOf(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(PathOf(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(PathOf(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(PathOf(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(path)));
            return Task.FromResult<Stream>(new FileStream(PathOf(path), mode, access, share));
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here, whereas Xamarin.Forms on Android fills it with the Device.Styles keys, so
        /// DynamicResource lookups of those styles find nothing.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
