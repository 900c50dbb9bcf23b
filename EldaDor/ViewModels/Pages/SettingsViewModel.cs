/*
 * Backs the settings page. It shows the status of Bluetooth, NFC and location permission, links to
 * the platform settings screens, and lets the user edit the stored e-mail addresses.
 * OnPageAppearing refreshes all three statuses on a worker thread. Bluetooth state events refresh
 * only the Bluetooth text afterwards. The location status arrives later through a task
 * continuation. E-mail editing runs in a popup whose reference is shared state: it blocks a second
 * popup and tells the close handler whether anything is open. Leaving the page closes an open
 * popup without saving.
 */
using DataModel;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.PlatformInterfaces;
using IExternal = EldaDor.PlatformInterfaces.IExternal;
using Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Rg.Plugins.Popup.Services.PopupNavigation;
using EldaDor.Pages.Popup;
using Lang = Language.Strings;

namespace EldaDor.ViewModels.Pages
{
    public class SettingsViewModel : CommonViewModel
    {
        private bool _isOpenAppSettingsVisible;
        private bool _showLocationSettings;
        private string _locationPermissionStatusMessage = string.Empty;

        private bool _showBluetoothSettings;
        private string _bluetoothInfo;

        private bool _showNfcSettings;
        private string _nfcInfo;

        private readonly INfcService _nfcService;
        private readonly IGeoLocationService _geoLocationService;
        private readonly IExternal _external;
        private readonly IBluetoothLE _bleService;

        private string _emailAddresses;

        public Command EditEmailAddressesCommand { get; }
        public Command OpenAppSettingsCommand { get; }
        public Command OpenNfcSettingsCommand { get; }
        public Command OpenBluetoothSettingsCommand { get; }

        private EditAddressesPopupPage _editAddressesPopupPage;

        #region Constructor / Destructor
        public SettingsViewModel(INfcService nfcService, IGeoLocationService geoLocationService)
        {
            this.LogInfo($"{nameof(SettingsViewModel)}()");

            // Written to the field, not the setter, so loading does not write the value back to
            // Settings.
            _emailAddresses = Settings.EmailAddresses;

            _nfcService = nfcService;
            _external = App.GetService<IExternal>();
            _geoLocationService = geoLocationService;

            _bleService = CrossBluetoothLE.Current;
            // The state handler is attached only when BLE is available. Later state changes update
            // only the info text, not ShowBluetoothSettings.
            if (_bleService.IsAvailable)
            {
                _bleService.StateChanged += OnBluetoothStateChanged;
            }

            EditEmailAddressesCommand = new Command(EditEmailAddressesExecuteAsync);

            OpenAppSettingsCommand = new Command(OpenAppSettingsExecute);

            OpenNfcSettingsCommand = new Command(OpenNfcSettingsExecute);
            OpenBluetoothSettingsCommand = new Command(OpenBluetoothSettingsExecute);
        }

        #endregion

        #region INotifyPropertyChanged
        public string LocationPermissionStatusMessage
        {
            get => _locationPermissionStatusMessage;
            set => SetProperty(ref _locationPermissionStatusMessage, value);
        }

        public string SettingsBluetoothInfo
        {
            get => _bluetoothInfo;
            set => SetProperty(ref _bluetoothInfo, value);
        }

        public bool ShowBluetoothSettings
        {
            get => _showBluetoothSettings;
            set => SetProperty(ref _showBluetoothSettings, value);
        }

        public string SettingsNfcInfo
        {
            get => _nfcInfo;
            set => SetProperty(ref _nfcInfo, value);
        }

        public bool ShowNfcSettings
        {
            get => _showNfcSettings;
            set => SetProperty(ref _showNfcSettings, value);
        }

        public bool IsOpenAppSettingsVisible
        {
            get => _isOpenAppSettingsVisible;
            set => SetProperty(ref _isOpenAppSettingsVisible, value);
        }

        public bool ShowLocationSettings
        {
            get => _showLocationSettings;
            set => SetProperty(ref _showLocationSettings, value);
        }

        public string EmailAddresses
        {
            get => _emailAddresses;
            private set
            {
                // The input is split into a list and joined again, so the stored text is always in
                // the joined form. It is then persisted even when SetProperty saw no change.
                SetProperty(ref _emailAddresses, DataModel.Email.Addresses.ToString(DataModel.Email.Addresses.ToStringList(value)));
                Settings.EmailAddresses = _emailAddresses;
            }
        }
        #endregion

        internal void OnPageAppearing()
        {
            // Set before the worker starts and cleared in finally, so the busy state ends even if
            // a status update throws. The setters below therefore raise change notifications from
            // a worker thread.
            IsBusy = true;

            Task.Run(() =>
            {
                try
                {
                    UpdateBluetoothStatus();
                    UpdateNfcStatus();
                    UpdateLocationPermissionStatus();
                }
                catch (Exception ex)
                {
                    this.LogError(ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });

        }

        internal void OnPageDisappearing()
        {
            // Passing false discards any edits. When no popup is open, the handler returns at
            // once.
            OnEditAddressesDialogClose(false, string.Empty);
        }


        #region Bluetooth

        private void UpdateBluetoothStatus()
        {
            // The settings link is offered only when the radio exists and the platform can open
            // its settings screen.
            ShowBluetoothSettings = _bleService.IsAvailable && _external.CanOpenBluetoothSettings();

            ShowBluetoothState();
        }

        private void OnBluetoothStateChanged(object sender, BluetoothStateChangedArgs eventArgs)
        {
            ShowBluetoothState();
        }

        /// <summary>
        /// There are three outcomes: usable (text names the BLE sensor types), present but off
        /// (text depends on whether settings can be opened), or no Bluetooth at all.
        /// </summary>
        private void ShowBluetoothState()
        {
            if (_bleService.IsAvailable)
            {
                if (_external.CanUseBluetoothLe())
                {
                    SettingsBluetoothInfo = string.Format(Lang.BluetoothInfoEnabled, AppGlobals.BleSensorNames);
                }
                else
                {
                    SettingsBluetoothInfo = _external.CanOpenBluetoothSettings()
                         ? Lang.BluetoothInfoDisabledCanOpenSettings
                         : Lang.BluetoothInfoDisabledCanNotOpenSettings;
                }
            }
            else
            {
                SettingsBluetoothInfo = Lang.BluetoothIsNotAvailable;
            }
        }

        #endregion

        #region Nfc

        private void UpdateNfcStatus()
        {
            // Both flags are read once, so the visibility and the text are based on the same
            // snapshot.
            bool isNfcAvailable = _nfcService.IsAvailable;
            bool canOpenNfcSettings = _external.CanOpenNfcSettings();

            ShowNfcSettings = isNfcAvailable && canOpenNfcSettings;

            if (isNfcAvailable)
            {
                if (_nfcService.IsEnabled)
                {
                    SettingsNfcInfo = string.Format(Lang.NfcInfoEnabled, AppGlobals.NfcSensorNames);
                }
                else
                {
                    SettingsNfcInfo = canOpenNfcSettings
                         ? Lang.NfcInfoDisabledCanOpenSettings
                         : Lang.NfcInfoDisabledCanNotOpenSettings;
                }
            }
            else
            {
                SettingsNfcInfo = Lang.NfcIsNotAvailable;
            }
        }
        #endregion

        #region Location

        private void UpdateLocationPermissionStatus()
        {
            // When the stored setting turns the section off, no permission check runs and the
            // previous message and button state stay as they were.
            ShowLocationSettings = Settings.ShowLocationSetting;
            if (!ShowLocationSettings)
            {
                return;
            }

            // The check is not awaited. The values below are set later on a continuation thread,
            // and OnPageAppearing may already have cleared IsBusy by then.
            _geoLocationService.HasNeededPermissionAsync().ContinueWith(task =>
            {

                // task.Result is read inside the continuation, so the task has already completed;
                // a faulted permission check counts as not granted.
                if (task.Status == TaskStatus.RanToCompletion && task.Result)
                {
                    IsOpenAppSettingsVisible = false;
                    LocationPermissionStatusMessage = Lang.LocationPermissionStatusGranted;
                }
                else
                {
                    IsOpenAppSettingsVisible = true;
                    LocationPermissionStatusMessage = Lang.LocationPermissionStatusDenied;
                }
            });
        }

        #endregion

        /// <summary>
        /// True from popup creation until OnEditAddressesDialogClose clears the reference.
        /// </summary>
        public bool IsEditAddressActive => _editAddressesPopupPage != null;

        #region Commands

        private async void EditEmailAddressesExecuteAsync()
        {
            // A second tap while the popup is open does nothing.
            if (_editAddressesPopupPage != null)
            {
                return;
            }

            _editAddressesPopupPage = new EditAddressesPopupPage(EmailAddresses);
            // Registers the popup with the app's memory monitor through a weak reference, so the
            // monitoring does not keep the popup alive.
            MonitorClassMemoryUsage(new WeakReference(_editAddressesPopupPage, true));

            // The popup reports both save and cancel through this one event.
            _editAddressesPopupPage.DialogClose += OnEditAddressesDialogClose;

            await Instance.PushAsync(_editAddressesPopupPage);
        }

        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }

        /// <summary>
        /// Shared by the popup's close event and page disappearing. The null check makes a second
        /// call a no-op. The handler is detached and the reference cleared before the pop, so a new
        /// edit can start at once.
        /// </summary>
        private async void OnEditAddressesDialogClose(bool saveData, string emailAddresses)
        {
            if (_editAddressesPopupPage == null)
            {
                return;
            }

            // Only a save goes through the EmailAddresses setter, which normalises and persists
            // the text.
            if (saveData) EmailAddresses = emailAddresses;

            _editAddressesPopupPage.DialogClose -= OnEditAddressesDialogClose;
            _editAddressesPopupPage = null;

            // Pops only when the popup stack is not empty, so a popup that has already closed
            // itself does not lead to an empty pop.
            if (Instance.PopupStack.Count > 0) await Instance.PopAsync();
        }

        private void OpenAppSettingsExecute()
        {
            _external.OpenAppDetailsSettings();
        }
        #endregion

        #region Interface - Sensor settings

        private void OpenNfcSettingsExecute()
        {
            _external.OpenNfcSettings();
        }
        #endregion

        #region Interface - Bluetooth settings

        private void OpenBluetoothSettingsExecute()
        {
            _external.OpenBluetoothSettings();
        }
        #endregion
    }
}
