// Stands in for the platform services that Xamarin.Forms.Platform.Android puts behind Xamarin.Forms, headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly global::Android.App.Activity _activity;

        public AndroidPlatformServices(Context context)
        {
            _activity = context as global::Android.App.Activity;
        }

        private static Looper Main => Looper.MainLooper;

        public Boolean IsInvokeRequired => !Main.IsCurrentThread;

        public String RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reads the theme from the
        /// night-mode bits of the device's UI mode configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Main.Post(action, TimeSpan.Zero);

        /// <summary>
        /// The callback runs on the main thread after each interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<Boolean> callback)
        {
            void Tick()
            {
                if (callback())
                    Main.Post(Tick, interval);
            }
            Main.Post(Tick, interval);
        }

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public String GetHash(String input) => GetMD5Hash(input);

        public String GetMD5Hash(String input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (Byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }

        /// <summary>
        /// The Android sizes of the named fonts, in scaled pixels.
        /// </summary>
        public Double GetNamedSize(NamedSize size, Type targetElementType, Boolean useOldSizes)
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

        public Color GetNamedColor(String name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// Android opens a URI with a VIEW intent.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Intent intent = new Intent(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.AbsoluteUri));
            global::Android.App.Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
        }

        public void QuitApplication() => _activity?.Finish();

        /// <summary>
        /// Nothing is drawn, so native views take no room.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, Double widthConstraint, Double heightConstraint) => new SizeRequest(Size.Zero);
    }

    /// <summary>
    /// Animation frames every 16 ms on the main looper.
    /// </summary>
    internal sealed class LooperTicker : Ticker
    {
        private Boolean _enabled;

        protected override void EnableTimer()
        {
            if (_enabled)
                return;
            _enabled = true;
            Looper.MainLooper.Post(Frame, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => _enabled = false;

        private void Frame()
        {
            if (!_enabled)
                return;
            SendSignals();
            if (_enabled)
                Looper.MainLooper.Post(Frame, TimeSpan.FromMilliseconds(16));
        }
    }

    /// <summary>
    /// A phone screen of 1080 x 2340 pixels at 2.75 pixels per unit, upright.
    /// </summary>
    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        private const Double Scale = 2.75;

        public PhoneDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// Fixed sizes in this stub, whereas Xamarin.Forms on Android takes them from the device's
        /// display metrics; here 1080 / 2.75 gives about 392.7 units wide and 2340 / 2.75 about
        /// 850.9 units high.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);

        public override Size ScaledScreenSize => new Size(1080 / Scale, 2340 / Scale);

        public override Double ScalingFactor => Scale;
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            ResourceDictionary resources = new ResourceDictionary();
            AddLabelStyle(resources, Device.Styles.TitleStyleKey, NamedSize.Title);
            AddLabelStyle(resources, Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
            AddLabelStyle(resources, Device.Styles.BodyStyleKey, NamedSize.Body);
            AddLabelStyle(resources, Device.Styles.CaptionStyleKey, NamedSize.Caption);
            AddLabelStyle(resources, Device.Styles.ListItemTextStyleKey, NamedSize.Medium);
            AddLabelStyle(resources, Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
            return resources;
        }

        private static void AddLabelStyle(ResourceDictionary resources, String key, NamedSize size)
        {
            Style style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            resources[key] = style;
        }
    }

    /// <summary>
    /// The app's files folder (what SpecialFolder.Personal gives); Application.Properties live in it.
    /// </summary>
    internal sealed class AppStorage : IIsolatedStorageFile, IDeserializer
    {
        private const String PropertyStoreFile = "PropertyStore.forms";

        private static String Root => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        private static String Full(String path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(String path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<Boolean> GetDirectoryExistsAsync(String path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<Boolean> GetFileExistsAsync(String path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(String path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(String path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(String path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        public Task<IDictionary<String, Object>> DeserializePropertiesAsync()
        {
            IDictionary<String, Object> properties = null;
            if (File.Exists(Full(PropertyStoreFile)))
            {
                using (FileStream stream = File.OpenRead(Full(PropertyStoreFile)))
                    properties = (IDictionary<String, Object>)new DataContractSerializer(typeof(Dictionary<String, Object>)).ReadObject(stream);
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<String, Object> properties)
        {
            using (FileStream stream = File.Create(Full(PropertyStoreFile)))
                new DataContractSerializer(typeof(Dictionary<String, Object>)).WriteObject(stream, new Dictionary<String, Object>(properties));
            return Task.CompletedTask;
        }
    }
}
