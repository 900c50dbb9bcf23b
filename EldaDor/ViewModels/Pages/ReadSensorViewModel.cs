/*
 * Drives the sensor-reading page, which offers reading by NFC and by BLE. On appearing, both
 * options are refreshed in the background, and Bluetooth state changes refresh the BLE option
 * again. Availability and enabled state decide whether each scan can start and which message is
 * shown. An NFC scan is passed to the injected service with a prompt text. A BLE scan first checks
 * permissions, then pushes a popup and starts ScanBleViewModel's scan; the popup's close event
 * clears the active flag and pops it.
 */
using System;
using System.Threading.Tasks;
using EldaDor.Interfaces;
using EldaDor.PlatformInterfaces;
using IExternal = EldaDor.PlatformInterfaces.IExternal;
using EldaDor.Services;
using Language;
using Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Pages
{
    public class ReadSensorViewModel : CommonViewModel
    {
        private bool _isNfcScanAvailable;
        private string _nfcMessage;
        private bool _isBleScanAvailable;
        private string _bleMessage;

        private readonly INfcService _nfcService;
        private readonly IExternal _external;
        private readonly IBluetoothLE _bleService;

        private EldaDor.Pages.Popup.ScanBlePopupPage _scanBlePopupPage;


        public ReadSensorViewModel(INfcService nfcService)
        {
            this.LogInfo("ReadSensorViewModel()");

            _nfcService = nfcService;
            // Resolved from the app's services and used only to ask whether Bluetooth LE can be
            // used right now.
            _external = App.GetService<IExternal>();
            _bleService = CrossBluetoothLE.Current;

            // State changes are followed only when the platform reports Bluetooth LE as available.
            if (IsBleAvailable)
                _bleService.StateChanged += OnBluetoothStateChanged;

            StartNfcScanCommand = new Command(StartNfcScanExecute);
            StartBleScanCommand = new Command(StartBleScanExecute);
        }

        internal void OnPageAppearing()
        {
            IsBusy = true;
            // Not awaited. IsBusy is cleared in finally, even if a status update throws.
            Task.Run(() =>
            {
                try
                {
                    UpdateNfcScanStatus();
                    UpdateBleScanStatus();
                }
                catch (System.Exception exception)
                {
                    this.LogError(exception);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// True when at least one of the two options is unavailable.
        /// </summary>
        public bool IsSpacerNeeded => !IsNfcAvailable || !IsBleAvailable;

        public bool IsNfcAvailable => _nfcService.IsAvailable;

        public bool IsNfcScanAvailable
        {
            get => _isNfcScanAvailable;
            set => SetProperty(ref _isNfcScanAvailable, value);
        }

        public string NfcMessage
        {
            get => _nfcMessage;
            set => SetProperty(ref _nfcMessage, value);
        }

        public bool IsBleAvailable => _bleService.IsAvailable;

        public bool IsBleScanEnabled
        {
            // The stored flag is combined with IsBleScanActive, so the scan stays disabled while a
            // scan is active even if the flag is true. The setter writes only the flag, so code
            // that changes IsBleScanActive must raise this name itself.
            get => _isBleScanAvailable && !IsBleScanActive;
            set => SetProperty(ref _isBleScanAvailable, value);
        }

        public bool IsBleScanActive { get; private set; }

        public string BleMessage
        {
            get => _bleMessage;
            set => SetProperty(ref _bleMessage, value);
        }

        public Command StartNfcScanCommand { get; }
        public Command StartBleScanCommand { get; }

        private void StartNfcScanExecute()
        {
            StartNfcScan();
        }

        private void StartBleScanExecute()
        {
            StartBleScan();
        }

        private async void StartBleScan()
        {
            if (IsBleScanActive)
                return;

            this.LogInfo("StartBleScan()");
            // Set before the permission await, so a second quick tap stops at the check above.
            IsBleScanActive = true;
            OnPropertyChanged(nameof(IsBleScanEnabled));
            if (!await BluetoothEnumeration.CheckPermissionsAsync())
            {
                IsBleScanActive = false;
                OnPropertyChanged(nameof(IsBleScanEnabled));
                return;
            }

            var scanBlePopupPage = new EldaDor.Pages.Popup.ScanBlePopupPage();
            MonitorClassMemoryUsage(new WeakReference(scanBlePopupPage, true));
            _scanBlePopupPage = scanBlePopupPage;
            // The handler is attached before the push, so a close at any time after the popup
            // shows reaches OnPopupPageClose.
            _scanBlePopupPage.PopupPageClose += OnPopupPageClose;
            await PopupNavigation.Instance.PushAsync(_scanBlePopupPage);

            // The scan starts only after the push has completed.
            App.GetService<ScanBleViewModel>().StartScan();
        }


        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            if (!(Application.Current is App app))
                return;

            app.MonitorClassMemoryUsage(weakReference);
        }


        private async void OnPopupPageClose()
        {
            // The active flag is reset and its change raised first, so the scan becomes possible
            // again even if the pop below fails.
            IsBleScanActive = false;
            OnPropertyChanged(nameof(IsBleScanEnabled));

            _scanBlePopupPage.PopupPageClose -= OnPopupPageClose;
            _scanBlePopupPage = null;

            // The pop only runs while the popup stack has entries, so a popup that is already gone
            // causes no further navigation.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync(true);
        }


        private void OnBluetoothStateChanged(object sender, BluetoothStateChangedArgs eventArgs)
        {
            UpdateBleScanStatus();
        }

        /// <summary>
        /// Exceptions from the service are logged and swallowed, so a failed start leaves the page
        /// state unchanged.
        /// </summary>
        private void StartNfcScan()
        {
            try
            {
                var nfcScanAlertMessage = Strings.NfcScanAlertMessage;
                this.LogInfo($"CrossNfc.Current.StartListening({nfcScanAlertMessage})");
                _nfcService.StartNfcScan(nfcScanAlertMessage);
            }
            catch (System.Exception exception)
            {
                this.LogError(exception);
            }
        }

        private void UpdateBleScanStatus()
        {
            var isBleAvailable = IsBleAvailable;
            var isBleEnabled = _external.CanUseBluetoothLe();
            this.LogInfo($"UpdateBleScanStatus(): isBleAvailable={isBleAvailable}, isBleEnabled={isBleEnabled}");

            OnPropertyChanged(nameof(IsBleAvailable));
            OnPropertyChanged(nameof(IsSpacerNeeded));

            // Both values are always evaluated; the scan is enabled only when both are true, so
            // available but disabled gives false. The message depends only on isBleEnabled.
            IsBleScanEnabled = isBleAvailable & isBleEnabled;
            if (!isBleEnabled)
            {
                BleMessage = Strings.BluetoothIsDisabled;
            }
            else
            {
                BleMessage = string.Format(Strings.BleIsReadyToSearch,
                                           AppGlobals.BleSensorNames,
                                           Strings.StartSearch);
            }
        }
        
        private void UpdateNfcScanStatus()
        {
            var isNfcAvailable = IsNfcAvailable;
            var isNfcEnabled = _nfcService.IsEnabled;
            this.LogInfo($"UpdateNfcScanStatus(): isNfcAvailable={isNfcAvailable}, isNfcEnabled={isNfcEnabled}");

            OnPropertyChanged(nameof(IsNfcAvailable));
            OnPropertyChanged(nameof(IsSpacerNeeded));

            IsNfcScanAvailable = isNfcAvailable & isNfcEnabled;
            if (!isNfcEnabled)
            {
                NfcMessage = Strings.NfcIsDisabled;
            }
            else
            {
                // On Android the message is formatted with the sensor names only. Elsewhere, the
                // NfcIsReadyToScan text also receives Strings.StartScan.
                NfcMessage = DeviceInfo.Platform.Equals(DevicePlatform.Android) 
                  ? string.Format(Strings.NfcScanMessage, AppGlobals.NfcSensorNames)
                  : string.Format(Strings.NfcIsReadyToScan, AppGlobals.NfcSensorNames, Strings.StartScan);
            }
        }
    }
}
