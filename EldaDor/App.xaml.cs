namespace EldaDor
{
    using CommunityToolkit.Mvvm.DependencyInjection;
    using CommonExtension;
    using EldaDor.Helpers;
    using EldaDor.Interfaces;
    using EldaDor.Jobs;
    using EldaDor.PlatformInterfaces;
    using ILocalize = EldaDor.PlatformInterfaces.ILocalize;
    using EldaDor.Services;
    using EldaDor.ViewModels.Pages;
    using Language;
    using Logging;
    using Microsoft.Extensions.DependencyInjection;
    using Plugin.BackgroundService;
    using Plugin.BLE;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Essentials;

    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application, IAppLifetime
    {
        /// <summary>
        /// The edition, as the launcher activity passes it; it selects the OEM helper.
        /// </summary>
        public enum OemAppType
        {
            BelmetecGlog,
            ZalnefenRolog
        }

        /// <summary>
        /// The cloud upload job
        /// </summary>
        private static CloudUploadJob _cloudUploadJob;

        /// <summary>
        /// Gets the color resources.
        /// </summary>
        /// <value>The color resources.</value>
        internal static IColorResources<Color> ColorResources
        {
            get
            {
                return new ColorResources();
            }
        }

        /// <summary>
        /// Gets a service.
        /// </summary>
        /// <typeparam name="TInterface">The type of the Interface.</typeparam>
        /// <returns>TInterface.</returns>
        public static TInterface GetService<TInterface>()
        {
            return Ioc.Default.GetRequiredService<TInterface>();
        }

        /// <summary>
        /// The old version's pages reach their view models and services here, through the one container.
        /// </summary>
        public static SensorDetailsViewModel SensorDetailsVm => GetService<SensorDetailsViewModel>();
        public static ScanBleViewModel ScanBleVm => GetService<ScanBleViewModel>();
        public static IOemHelper OemHelper => GetService<IOemHelper>();
        public static INavigationService NavigationServiceInstance => GetService<INavigationService>();

        /// <summary>
        /// Gets or sets the height of the display.
        /// </summary>
        /// <value>
        /// The height of the display.
        /// </value>
        public static double DisplayHeight {get;set;}

        /// <summary>
        /// Gets the width of the display.
        /// </summary>
        /// <value>
        /// The width of the display.
        /// </value>
        public static double DisplayWidth {get;private set;}

        /// <summary>
        /// Gets the display density.
        /// </summary>
        /// <value>
        /// The display density.
        /// </value>
        public static double DisplayDensity {get; private set;}

        /// <summary>
        /// The class monitor list
        /// </summary>
        private readonly List<ClassMonitor> _classMonitors = new List<ClassMonitor>();

        /// <summary>
        /// Initializes a new instance of the <see cref="App" /> class.
        /// </summary>
        public App(Action<IServiceCollection> configurePlatformServices)
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception error)
            {
                this.LogError(error); // can be ignored
            }

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Dividing by density gives device-independent units, for example 1080 px at density
            // 2.625 is about 411 units.
            DisplayWidth = mainDisplayInfo.Width; // on Android this returns pixel
            DisplayHeight = mainDisplayInfo.Height; // on Android this returns pixel
            DisplayDensity = mainDisplayInfo.Density;

            this.LogInfo($"App('{AppInfo.Name} V{AppInfo.VersionString}', Display:{DisplayWidth}x{DisplayHeight}px@{DisplayDensity}dp)...");

            // Services must be configured before anything below calls GetService, since ILocalize,
            // AppShellViewModel and INfcService all come from the container.
            ConfigureServices(configurePlatformServices);

            if (DeviceInfo.Platform.Equals(DevicePlatform.Android) || DeviceInfo.Platform.Equals(DevicePlatform.iOS))
            {
                // ILocalize is not among the shared registrations, so the platform delegate has to
                // register it on Android and iOS. Other platforms keep the default culture for
                // Strings.
                var localize = GetService<ILocalize>();
                var cultureInfo = localize.GetCurrentCultureInfo();
                Strings.Culture = cultureInfo;
                localize.SetLocale(cultureInfo);
            }

            // The shell is built after services and culture are set, so its pages resolve services
            // and read localized strings.
            MainPage = new Pages.AppShell();

            // AppShellViewModel is a singleton, so each GetService call returns the same instance.
            App.GetService<AppShellViewModel>().FlyoutBehavior = FlyoutBehavior.Flyout;
            App.GetService<AppShellViewModel>().MenuStopSensorIsVisible = App.GetService<INfcService>().IsWritingSupported;
        }

        /// <summary>
        /// Configures the services.
        /// </summary>
        private void ConfigureServices(Action<IServiceCollection> configurePlatformServices)
        {
            try
            {
                var serviceCollection = new ServiceCollection();

                if(configurePlatformServices != null)
                {
                    // Platform services are added first, so a shared registration below for the
                    // same interface wins when one instance is resolved. A null delegate leaves
                    // only the shared services.
                    configurePlatformServices(serviceCollection);
                }

                this.LogInfo("ConfigureServices() -> register platform independent services");
                serviceCollection.AddSingleton<ITextBuilder, XamFormsTextBuilder>();
                serviceCollection.AddSingleton<IHistoryItems, HistoryItems>();
                serviceCollection.AddSingleton<IUsageItems, UsageItems>();
                serviceCollection.AddSingleton<IGeoLocationService, GeoLocationService>();
                serviceCollection.AddSingleton<ICloudService, CloudService>();
                serviceCollection.AddSingleton<IDataService, DataService>();
                serviceCollection.AddSingleton<INfcService, NfcService>();
                serviceCollection.AddSingleton<ISensorDataService, SensorDataService>();
                serviceCollection.AddSingleton<IHtmlChartService, HtmlChartService>();
                serviceCollection.AddSingleton<AppShellViewModel>();
                serviceCollection.AddSingleton<ScanBleViewModel>();
                serviceCollection.AddSingleton<SensorDetailsViewModel>();
                serviceCollection.AddSingleton<INavigationService, NavigationService>();

                // Ioc.Default accepts a provider only once; a second App instance lands in the
                // catch and keeps the first provider. On any failure here the error is only
                // logged, and the GetService calls in the constructor then throw.
                Ioc.Default.ConfigureServices(serviceCollection.BuildServiceProvider());
            }
            catch(Exception error)
            {
                this.LogError(error);
            }
        }

        /// <summary>
        /// Starts the cloud upload service.
        /// </summary>
        private void StartCloudUploadService()
        {
            try
            {
                // Runs on every OnStart and OnResume, each time replacing the static job with a
                // new one.
                _cloudUploadJob = new CloudUploadJob(5, GetService<IHistoryItems>(), GetService<IUsageItems>(), GetService<ICloudService>());

                // The factory reads the static field when it is invoked, so it yields whichever
                // job was created last.
                BackgroundAggregatorService.Add<CloudUploadJob>(() => _cloudUploadJob);
                BackgroundAggregatorService.StartBackgroundService();

                RunCloudUploadJob();
            }
            catch(Exception error)
            {
                this.LogError($"StartCloudUploadService() => throws {error.Message}");
            }
        }

        /// <summary>
        /// Runs the cloud upload job.
        /// </summary>
        public void RunCloudUploadJob()
        {
            try
            {
                // The task is not awaited. The catch only covers scheduling, and failures inside
                // StartJob never reach it. The null check makes this a no-op until
                // StartCloudUploadService has created a job.
                Task.Run(() => 
                {
                    return _cloudUploadJob?.StartJob();
                });
            }
            catch(Exception error)
            {
                this.LogError($"RunCloudUploadJob() => throws {error.Message}");
            }
        }

        /// <summary>
        /// Updates the menu live view is visible.
        /// </summary>
        private void UpdateMenuLiveViewIsVisible()
        {
            this.LogInfo($"UpdateMenuLiveViewIsVisible()");

            App.GetService<AppShellViewModel>().MenuLiveViewIsVisible = CrossBluetoothLE.Current.IsAvailable;
        }

        /// <summary>
        /// Hides the developer tools.
        /// </summary>
        private void HideDeveloperTools()
        {
            this.LogInfo($"HideDeveloperTools()");

            App.GetService<AppShellViewModel>().MenuDeveloperToolsIsVisible = false;
        }

        /// <summary>
        /// Shows the developer tools.
        /// </summary>
        public void ShowDeveloperTools()
        {
            this.LogInfo($"ShowDeveloperTools()");

            // Returning early keeps the vibration to the first switch from hidden to visible.
            if(App.GetService<AppShellViewModel>().MenuDeveloperToolsIsVisible)
            {
                return;
            }

            App.GetService<AppShellViewModel>().MenuDeveloperToolsIsVisible = true;
            Vibration.Vibrate();
        }

        /// <summary>
        /// Fires the on NFC read
        /// </summary>
        public void OnNfcRead()
        {
            this.LogInfo($"OnNfcRead()");

            FireLifetimeChanged(LifetimeEvent.NfcRead);
        }

        /// <summary>
        /// On start
        /// </summary>
        protected override void OnStart()
        {
            this.LogInfo($"OnStart()");

            UpdateMenuLiveViewIsVisible();
            // Developer tools start hidden each session and are hidden again on sleep, so they
            // must be re-enabled after each resume.
            HideDeveloperTools();
            StartCloudUploadService();
        }

        /// <summary>
        /// On sleep
        /// </summary>
        protected override void OnSleep()
        {
            this.LogInfo($"OnSleep()");

            HideDeveloperTools();

            MonitorTotalMemoryUsage();
            FireLifetimeChanged(LifetimeEvent.Sleep);
        }

        /// <summary>
        /// On resume
        /// </summary>
        protected override void OnResume()
        {
            this.LogInfo($"OnResume()");

            UpdateMenuLiveViewIsVisible();

            MonitorTotalMemoryUsage();
            StartCloudUploadService();
        }

        /// <summary>
        /// Fires the lifetime changed.
        /// </summary>
        /// <param name="lifetimeEvent">The lifetime event.</param>
        private void FireLifetimeChanged(LifetimeEvent lifetimeEvent)
        {
            this.LogInfo($"FireLifetimeChanged({lifetimeEvent})");

            // Subscribers must listen for the enum name as a string, for example "Sleep", with App
            // as the sender.
            MessagingCenter.Send(this, lifetimeEvent.ToString());
        }

        /// <summary>
        /// Monitors the total memory usage.
        /// </summary>
        private void MonitorTotalMemoryUsage()
        {
            Task.Run(() =>
            {
                // Passing false does not force a collection, so the figure includes garbage not
                // yet collected. 5,242,880 bytes logs as 5,120 KB.
                var totalMemory = GC.GetTotalMemory(false);
                this.LogInfo($"MonitorTotalMemoryUsage() - {totalMemory / 1024:N0} KB (in managed memory)");
            });
        }

        /// <summary>
        /// Monitors the class memory usage.
        /// </summary>
        /// <param name="weakReference">The weak reference.</param>
        public void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            Task.Run(() =>
            {
                // Pages call this from several threads at once, so the monitor list is used under its lock.
                lock (_classMonitors)
                {
                    var totalMemory = GC.GetTotalMemory(false);

                    var stringBuilder = new StringBuilder();
                    stringBuilder.Append($"MonitorClassMemoryUsage() - {totalMemory / 1024:N0} KB (in managed memory):\n");

                    // Counts are listed before the new reference is added, so they exclude it.
                    foreach(var classMonitor in _classMonitors) // output all current monitors
                    {
                        stringBuilder.Append($" > {classMonitor.ClassType}={classMonitor.AliveCount}/{classMonitor.CreateCount}\n");
                    }

                    // Target is read on the pool thread, so the object must still be reachable when
                    // the task runs.
                    var classType = weakReference.Target.GetType();
                    stringBuilder.Append($" + {classType}"); // output additional class

                    this.LogInfo(stringBuilder.ToString());

                    // There is one monitor per exact runtime type, so a subclass gets its own entry.
                    var monitor = _classMonitors.FirstOrDefault(item => item.ClassType == classType);
                    if(monitor == null)
                    {
                        monitor = new ClassMonitor(classType);
                        _classMonitors.Add(monitor);
                    }

                    monitor.Add(weakReference);
                }
            });
        }
    }
}
