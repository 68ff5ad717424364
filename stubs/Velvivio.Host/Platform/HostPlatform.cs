// Stand-in for Xamarin.Forms' Android platform (Forms.Init): platform services, system styles, idiom, timers and ticker on the host's main thread.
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

namespace Velvivio.Host.Platform
{
    public static class HostPlatform
    {
        /// <summary>The phone screen the pages are laid out on, in device-independent units.</summary>
        public static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);

        /// <summary>Installs the platform; call on the main thread before the Application is created.</summary>
        public static void Init()
        {
            Device.PlatformServices = new HostPlatformServices();
            Device.Info = new HostDeviceInfo { CurrentOrientation = DeviceOrientation.Portrait };
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResources>();
            Dialogs.Subscribe();
            // A phone's local data folder always exists; .NET gives an empty path (the working folder) for a missing one.
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        }
    }

    /// <summary>What Android's platform services answer, done the way this machine allows.</summary>
    internal sealed class HostPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>The app's code branches on "Android" for the phone it runs on.</summary>
        public string RuntimePlatform => Device.Android;

        public bool IsInvokeRequired => !HostDispatcher.Main.IsMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => HostDispatcher.Main.BeginInvoke(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(hash.Select(b => b.ToString("x2")));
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
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostIsolatedStorage(HostFolders.Folder("isolated"));

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => HostDispatcher.Main.BeginInvokeTick(() =>
            {
                if (timer != null && !callback())
                {
                    timer.Dispose();
                    timer = null;
                }
            }), null, interval, interval);
        }

        public void QuitApplication() => Console.WriteLine("[quit] the app asked to close");

        /// <summary>
        /// A rough native size so layouts give their children room: a line of text is about 8 units per
        /// character and 40 high, other views 40 by 40; never more than the constraint.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = view switch
            {
                Label label => label.Text ?? label.FormattedText?.ToString(),
                Button button => button.Text,
                Entry entry => string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text,
                Editor editor => editor.Text,
                Picker picker => picker.Title,
                _ => null,
            };
            double width = text == null ? 40 : Math.Max(40, text.Length * 8);
            var height = 40.0;
            if (view is Entry || view is Picker || view is DatePicker || view is TimePicker || view is SearchBar)
            {
                width = double.IsInfinity(widthConstraint) ? 200 : widthConstraint;
                height = 48;
            }
            else if (view is Editor || view is ListView || view is WebView)
            {
                width = double.IsInfinity(widthConstraint) ? 200 : widthConstraint;
                height = view is Editor ? 96 : 320;
            }
            if (!double.IsInfinity(widthConstraint) && width > widthConstraint && text != null)
            {
                var lines = Math.Ceiling(width / Math.Max(widthConstraint, 1));
                width = widthConstraint;
                height = 20 * lines + 20;
            }
            width = Math.Min(width, widthConstraint);
            height = Math.Min(height, heightConstraint);
            return new SizeRequest(new Size(width, height), new Size(Math.Min(40, width), Math.Min(40, height)));
        }
    }

    /// <summary>The phone's screen: 360 by 640 units at a density of 2, upright.</summary>
    internal sealed class HostDeviceInfo : DeviceInfo
    {
        private const double Density = 2;

        public override Size PixelScreenSize => new Size(HostPlatform.Screen.Width * Density, HostPlatform.Screen.Height * Density);

        public override Size ScaledScreenSize => HostPlatform.Screen.Size;

        public override double ScalingFactor => Density;
    }

    /// <summary>Nothing is drawn, so animations jump to their end: the ticker reports the system's animations as off.</summary>
    internal sealed class HostTicker : Ticker
    {
        private Timer _timer;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => HostDispatcher.Main.BeginInvokeTick(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>The system styles Android's platform supplies (Device.Styles keys), as Label styles with its font sizes.</summary>
    internal sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(14);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }

    /// <summary>The app's isolated storage (image cache and the like) as a folder under the host's data root.</summary>
    internal sealed class HostIsolatedStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public HostIsolatedStorage(string root) => _root = root;

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

        private string Full(string path) => Path.Combine(_root, path.TrimStart('/', '\\'));
    }
}
