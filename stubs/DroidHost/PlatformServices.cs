// Part of the DroidHost stand-in for Xamarin.Forms' Android platform: what Forms asks of a
// platform, answered on this machine, with the main thread of MainLoop.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DroidHost
{
    public class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;

        public PlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light here, whereas Forms on Android reports the light or dark theme the device
        /// is set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 24;
                case NamedSize.Title: return 22;
                case NamedSize.Subtitle: return 18;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        // Nothing is drawn, so every view measures as empty.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }
        }

        /// <summary>
        /// Throws here, whereas Forms on Android hands back the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The device stand-in keeps no isolated storage.");

        /// <summary>
        /// Only prints the address, whereas Forms on Android opens it in another app through a view
        /// intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] {uri}");

        public void QuitApplication() => Console.WriteLine("[app] quit");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        class LoopTicker : Ticker
        {
            readonly MainLoop _loop;
            Timer _timer;

            public LoopTicker(MainLoop loop)
            {
                _loop = loop;
            }

            protected override void EnableTimer() =>
                _timer = new Timer(_ => _loop.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
