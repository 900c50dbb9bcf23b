/*
 * Stops a sensor over NFC using a PIN. StopPin is loaded from Settings when the page appears and
 * saved back when it disappears. Each change to the PIN re-evaluates whether the stop command may
 * run. Running the command gives the PIN to the NFC service, attaches result and error handlers
 * and starts a scan. On Android it also shows a popup guiding the user. Cancel, error and result
 * all end in StopSensorScanCancel, which detaches the handlers, clears the PIN on the service and
 * closes the popup.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.Pages.Popup;
using Language;
using Logging;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Pages
{
    public class StopSensorViewModel : CommonViewModel
    {
        private readonly INfcService _nfcService;

        private StopSensorPopupPage _stopSensorPopupPage;

        private string _message;
        private string _stopPin;
        private bool _isScanAvailable;

        #region Constructor / Destructor
        public StopSensorViewModel(INfcService nfcService)
        {
            this.LogInfo($"{nameof(StopSensorViewModel)}()");

            _nfcService = nfcService;

            // The button is enabled only while a non-empty PIN is entered.
            StopSensorCommand = new Command(
                execute: StopSensorExecute,
                canExecute: StopSensorCanExecute);
        }
        #endregion

        public bool IsScanAvailable
        {
            get => _isScanAvailable;
            set => SetProperty(ref _isScanAvailable, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string StopPin
        {
            get => _stopPin;
            set
            {
                SetProperty(ref _stopPin, value);
                // Raising CanExecuteChanged lets the bound button enable or disable as the PIN is
                // typed or loaded.
                StopSensorCommand.ChangeCanExecute();
            }
        }

        #region Commands

        public Command StopSensorCommand { get; }

        public bool IsStopSensorActive { get; private set; }

        private bool StopSensorCanExecute()
        {
            return !string.IsNullOrEmpty(StopPin);
        }

        private async void StopSensorExecute()
        {
            // The flag is set only on Android, so on iOS this guard never stops a repeated start.
            if (IsStopSensorActive)
            {
                return;
            }

            // Set before the scan starts so the service has the PIN when a tag is found.
            _nfcService.StopPin = StopPin;
            // Attached before StartNfcScan so a result or error raised during the scan reaches
            // these handlers.
            _nfcService.ResultCallback += NfcServiceResultHandler;
            _nfcService.ErrorCallback += NfcServiceErrorHandler;

            this.LogInfo(@$"_nfcService.StartNfcScan({Strings.NfcAlertMessageStopSensor})");
            _nfcService.StartNfcScan(Strings.NfcAlertMessageStopSensor);

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // Cleared again in StopSensorScanCancel when the popup is closed.
                    IsStopSensorActive = true;

                    _stopSensorPopupPage = new StopSensorPopupPage();
                    MonitorClassMemoryUsage(new WeakReference(_stopSensorPopupPage, true));

                    // A user cancel on the popup runs the same cleanup as an NFC result or error.
                    _stopSensorPopupPage.ScanCancel += StopSensorScanCancel;
                    _stopSensorPopupPage.ShowHandHorizontal(Strings.HoldDeviceOverSensorToStopSensor);

                    await PopupNavigation.Instance.PushAsync(_stopSensorPopupPage);
                    break;

                case Device.iOS:
                    break;
            }
        }

        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }

        /// <summary>
        /// The single cleanup path for cancel, error and success. Removing handlers that are not
        /// attached is harmless for C# events, so repeated calls are tolerated.
        /// </summary>
        private async void StopSensorScanCancel()
        {
            this.LogInfo($"{nameof(StopSensorScanCancel)}()");

            _nfcService.ResultCallback -= NfcServiceResultHandler;
            _nfcService.ErrorCallback -= NfcServiceErrorHandler;

            // Clears the PIN held by the service. The page's own StopPin stays unchanged.
            _nfcService.StopPin = string.Empty;

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // A second call, after the popup was cancelled, finds nothing left to close.
                    if (_stopSensorPopupPage == null)
                    {
                        break;
                    }

                    // Reset before the await so a new stop can begin even while the popup is still
                    // closing.
                    IsStopSensorActive = false;

                    _stopSensorPopupPage.ScanCancel -= StopSensorScanCancel;
                    _stopSensorPopupPage = null;

                    // Pops only when a popup is on the stack, so a popup the user already
                    // dismissed is not popped again.
                    if(PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    break;

                case Device.iOS:
                    break;
            }
        }
        #endregion

        internal void OnPageAppearing()
        {
            IsBusy = true;

            Task.Run(() =>
            {
                try
                {
                    UpdateNfcScanStatus();
                    ReadStopPin();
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
            Settings.StopPin = StopPin;
        }

        #region NFC
        private void NfcServiceErrorHandler(string errorMessage)
        {
            // Only Android shows the error as a long toast here.
            if (Device.RuntimePlatform == Device.Android)
            {
                AlertMessage.ShowLong(errorMessage);
            }

            this.LogInfo($@"{nameof(NfcServiceErrorHandler)}({errorMessage})");

            // Errors end the scan session just like a cancel.
            StopSensorScanCancel();
        }

        private async void NfcServiceResultHandler(bool success)
        {
            // After a successful stop, cleanup waits until the phone is taken away from the tag.
            // Task.Run keeps that blocking wait off the UI thread. On failure, cleanup runs at
            // once.
            if (success)
            {
                await Task.Run(OnAndroidWaitUntilTagIsRemoved);
            }

            this.LogInfo($@"{nameof(NfcServiceResultHandler)}({success})");

            StopSensorScanCancel();
        }

        /// <summary>
        /// Android-only sequence: mark the service as waiting, show the vertical-hand hint, pause
        /// 100 ms, block in WaitUntilTagIsRemoved, show the OK hint for 1 s, then clear the waiting
        /// mark. UI calls are marshalled to the main thread and use ?. because cancel may already
        /// have cleared the popup.
        /// </summary>
        private async Task OnAndroidWaitUntilTagIsRemoved()
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }

            _nfcService.SetWaitingUntilTagIsRemoved(true);
            Device.BeginInvokeOnMainThread(() => _stopSensorPopupPage?.ShowHandVertical(Strings.RemoveDeviceFromSensor));

            await Task.Delay(100);

            _nfcService.WaitUntilTagIsRemoved();

            Device.BeginInvokeOnMainThread(() => _stopSensorPopupPage?.ShowHandVerticalOk(Strings.DeviceRemovedFromSensor));
            await Task.Delay(1000);

            _nfcService.SetWaitingUntilTagIsRemoved(false);
        }
        #endregion

        private void ReadStopPin()
        {
            // Goes through the setter, so the command's enabled state is refreshed after loading,
            // here from a worker thread.
            StopPin = Settings.StopPin;
        }

        private void UpdateNfcScanStatus()
        {
            bool isNfcAvailable = _nfcService.IsAvailable;
            bool isNfcEnabled = _nfcService.IsEnabled;

            this.LogInfo($"{nameof(UpdateNfcScanStatus)}(): isNfcAvailable={isNfcAvailable}, isNfcEnabled={isNfcEnabled}");

            // Scanning needs NFC hardware that is also switched on.
            IsScanAvailable = isNfcAvailable && isNfcEnabled;

            // Messages in order of precedence: no NFC hardware, then NFC switched off, then a
            // prompt to enter the PIN.
            if(!isNfcAvailable)
            {
                Message = Strings.NfcIsNotAvailable;
            }
            else if (!isNfcEnabled)
            {
                Message = Strings.NfcIsDisabled;
            }
            else
            {
                Message = Strings.EnterStopPin;
            }
        }
    }
}
