/*
 * Sets up the app's dependency container and exposes typed accessors over it. The constructor
 * fills the shared SimpleIoc.Default container: one OEM helper picked by app edition, the page
 * view models, and the data, navigation, NFC, sensor-data and text-building services. Each
 * property then resolves its type from that container on access, so the constructor must run
 * before any property is read. For types registered without a key, SimpleIoc hands back the same
 * cached instance on repeated requests, so pages bound to the same property share one view model.
 */
using GalaSoft.MvvmLight.Ioc;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.ViewModels.Pages;
using EldaDor.Services;

namespace EldaDor
{
    public class ClassLocator
    {
        public ClassLocator(App.OemAppType appType)
        {
            // Any edition other than ZalnefenRolog falls back to the Belmetec helper, so a new
            // edition gets it unless another branch is added here.
            if (appType == App.OemAppType.ZalnefenRolog)
            {
                SimpleIoc.Default.Register<IOemHelper, OemHelperZalnefen>();
            }
            else
            {
                SimpleIoc.Default.Register<IOemHelper, OemHelperBelmetec>();
            }

            // Register all ViewModels 
            SimpleIoc.Default.Register<ReadSensorViewModel>();
            SimpleIoc.Default.Register<StopSensorViewModel>();
            SimpleIoc.Default.Register<HistoryViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<SensorDetailsViewModel>();
            SimpleIoc.Default.Register<ScanBleViewModel>();


            // Passing true makes SimpleIoc create the DataService now, at registration, rather
            // than on the first request.
            SimpleIoc.Default.Register<IDataService, DataService>(true);
            SimpleIoc.Default.Register<INavigationService, NavigationService>();
            SimpleIoc.Default.Register<INfcService, NfcService>();


            SimpleIoc.Default.Register<ISensorDataService, SensorDataService>();

            // Additional registrations
            SimpleIoc.Default.Register<ITextBuilder, XamFormsTextBuilder>();
        }

        /// <summary>
        /// Each getter asks the container every time rather than caching in a field; repeated reads
        /// still give one shared instance.
        /// </summary>
        public ReadSensorViewModel ReadSensorVm => SimpleIoc.Default.GetInstance<ReadSensorViewModel>();

        public StopSensorViewModel StopSensorVm => SimpleIoc.Default.GetInstance<StopSensorViewModel>();

        public HistoryViewModel HistoryVm => SimpleIoc.Default.GetInstance<HistoryViewModel>();

        public SettingsViewModel SettingsVm => SimpleIoc.Default.GetInstance<SettingsViewModel>();

        public AboutViewModel AboutVm => SimpleIoc.Default.GetInstance<AboutViewModel>();

        public SensorDetailsViewModel SensorDetailsVm => SimpleIoc.Default.GetInstance<SensorDetailsViewModel>();

        public ScanBleViewModel ScanBleVm => SimpleIoc.Default.GetInstance<ScanBleViewModel>();

        public ISensorDataService SensorDataServiceInstance => SimpleIoc.Default.GetInstance<ISensorDataService>();
        public INavigationService NavigationServiceInstance => SimpleIoc.Default.GetInstance<INavigationService>();
        public IDataService DataServiceInstance => SimpleIoc.Default.GetInstance<IDataService>();
        public ITextBuilder TextBuilderInstance => SimpleIoc.Default.GetInstance<ITextBuilder>();

        /// <summary>
        /// Resolves to the Zalnefen or Belmetec helper, whichever the constructor registered for
        /// the edition.
        /// </summary>
        public IOemHelper OemHelper => SimpleIoc.Default.GetInstance<IOemHelper>();

    }
}
