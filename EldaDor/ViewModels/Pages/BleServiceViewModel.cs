/*
 * Abstract base for view models that find one BLE sensor by its ID and hand it to a
 * subclass-supplied writer while a progress popup shows the current step. StartBleCommunication
 * checks permissions, opens the popup and starts a BluetoothEnumeration scan; OnDeviceFound stops
 * the scan for the matching, supported sensor and calls SetupBleWriter, and SetBluetoothBaseWriter
 * subscribes to and starts a writer whose progress events drive the popup. Sleep, an NFC read,
 * closing the popup, a failed scan or the writer's finish all run TearDownBleActivities, whose
 * steps null-check their fields so repeated calls do nothing extra.
 */
using System;
using Plugin.BLE.Abstractions.EventArgs;
using EldaDor.Helpers;
using Language;
using Logging;
using System.Threading.Tasks;
using EldaDor.Models;
using EldaDor.Pages.Popup;
using DataModel.Ble;
using EldaDor.Services;
using DataModel;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using EldaDor.Interfaces;
using Xamarin.Essentials;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using EldaDor.PlatformInterfaces;
using EldaDor.Pages.Modeless;

namespace EldaDor.ViewModels.Pages
{
    public abstract class BleServiceViewModel : CommonViewModel
    {
        //--BLE
        private string _sensorId;
        /// <summary>
        /// Non-null only while a scan runs; the writer field below is likewise non-null only
        /// between SetBluetoothBaseWriter and TearDownBleWriter.
        /// </summary>
        private BluetoothEnumeration _bluetoothEnumerationService;
        private IBluetoothBaseWriter _bluetoothBaseWriter;
        /// <summary>
        /// Null whenever the popup is closed or closing; the main-thread callbacks check it before
        /// updating.
        /// </summary>
        private ProgressPopupPage _progressPopupPage;
        /// <summary>
        /// Last progress fraction written to the popup, used to skip repeated updates for the same
        /// step.
        /// </summary>
        private double _oldProgress;
        private readonly ITextBuilder _textBuilder;

        //--BLE
        /// <summary>
        /// To be overridden with a BleWriter class completely implemented
        /// </summary>
        protected abstract void SetupBleWriter(BleBelmetecDevice bleDevice);

        /// <summary>
        /// To be overridden
        /// </summary>
        protected abstract void ActivityFinishedWithResult(GattRxTxWriteResult gattRxTxWriteResult);

        protected BleServiceViewModel()
        {
            // Resolved once from the app's service container; it turns GATT states into the
            // popup's step text.
            _textBuilder = App.GetService<ITextBuilder>();
        }

        protected override void OnLifetimeSleep()
        {
            this.LogInfo($"{nameof(OnLifetimeSleep)}()");
            TearDownBleActivities();
        }

        protected override void OnLifetimeNfcRead()
        {
            this.LogInfo($"{nameof(OnLifetimeNfcRead)}()");

            TearDownBleActivities();
        }

        //--BLE
        protected async void StartBleCommunication(string sensorId)
        {
            this.LogInfo("WriteToSensorExecute()");

            // Without permission the method returns before any field is set, so no popup or scan
            // is started.
            if (!await BluetoothEnumeration.CheckPermissionsAsync())
            {
                // We do not have Access
                return;
            }

            // Set before the popup opens, because OpenProgressPopup copies it into the popup, and
            // read later by OnDeviceFound to match devices.
            _sensorId = sensorId;

            // Construct active popup
            await OpenProgressPopup();

            this.LogInfo($"Searching for Sensor ID '{_sensorId}'...");

            // Initialize Progress Pop
            ProgressPopupShowState(BleCommunicationState.Searching, Strings.BleSeachingForSensor);

            SetupBleScanner();
        }

        private void SetupBleScanner()
        {
            this.LogInfo($"{nameof(SetupBleScanner)}()");

            var bluetoothEnumerationService = new BluetoothEnumeration(AppGlobals.BleSensorTypes);
            // Only a weak reference goes to the app's memory monitor, so monitoring does not keep
            // the scanner alive.
            MonitorClassMemoryUsage(new WeakReference(bluetoothEnumerationService, true));
            _bluetoothEnumerationService = bluetoothEnumerationService;
            _bluetoothEnumerationService.DeviceFound += OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded += OnScanEnded;
            // Handlers are attached before the scanner starts so no early event is lost.
            _bluetoothEnumerationService.BluetoothLeScannerStart();
        }

        private void TearDownBleScanner()
        {
            this.LogTrace(">>>" + nameof(TearDownBleScanner));

            // Check already stopped
            if (_bluetoothEnumerationService == null)
            {
                // Returning here makes a repeated teardown a no-op.
                return;
            }

            this.LogInfo($"{nameof(TearDownBleScanner)}()");

            // DeInitialize Scanner
            _bluetoothEnumerationService.BluetoothLeScannerStop();
            // Detaching both handlers keeps late events from the stopped scanner away from this
            // view model; clearing the field marks the scan as stopped.
            _bluetoothEnumerationService.DeviceFound -= OnDeviceFound;
            _bluetoothEnumerationService.ScanEnded -= OnScanEnded;
            _bluetoothEnumerationService = null;

            this.LogTrace("<<<" + nameof(TearDownBleScanner));
        }

        private void OnScanEnded(ScanEndReason reason)
        {
            this.LogInfo($"ScanEnded({reason})");

            // SensorFound means OnDeviceFound has taken over; any other reason ends the session
            // with a not-found error naming the sensor ID.
            if (reason == ScanEndReason.SensorFound)
            {
                return;
            }
            this.LogWarn($"Sensor ID '{_sensorId}' NOT FOUND!");
            AlertMessage.ShowErrorDialog(string.Format(Strings.BleSensorNotFound, _sensorId));
            TearDownBleActivities();
        }

        private void OnDeviceFound(BleBelmetecDevice bleDevice)
        {
            this.LogInfo($"DeviceFound(ID='{bleDevice.SensorId}': RSSI={bleDevice.SignalStrength}, ID={bleDevice.Identifier}");

            // Is this the sensor we are looking for?
            if (bleDevice.SensorId != _sensorId)
            {
                // Other devices are ignored and the scan keeps running.
                return;
            }
            this.LogInfo($"Sensor ID '{_sensorId}' found");

            // The scanner and its DeviceFound handler are removed before SetupBleWriter runs;
            // firmware that fails this check ends the session with an error instead.
            if (Globals.SupportsWriteBleFeature(bleDevice.ExtendedData.FirmwareRelease))
            {
                // Stop Searching
                TearDownBleScanner();

                // Start Task with Bluetooth communication and stores
                SetupBleWriter(bleDevice);
            }
            else
            {
                this.LogWarn($"Sensor ID '{_sensorId}' does not support activation via BLE!");
                AlertMessage.ShowErrorDialog(string.Format(Strings.ActivationNotSupported));
                TearDownBleActivities();
            }
        }

        protected void SetBluetoothBaseWriter(IBluetoothBaseWriter bluetoothBaseWriter)
        {
            // Handlers are attached before Start so the first progress and finish events reach the
            // popup and the teardown.
            MonitorClassMemoryUsage(new WeakReference(bluetoothBaseWriter, true));
            _bluetoothBaseWriter = bluetoothBaseWriter;
            _bluetoothBaseWriter.ActivityIndicator += OnBluetoothWriterActivity;
            _bluetoothBaseWriter.ActivityFinished += OnBluetoothActivityFinished;

            _bluetoothBaseWriter.Start();
        }

        private void OnBluetoothActivityFinished(GattRxTxWriteResult gattRxTxWriteResult)
        {
            // Teardown runs first, so the scanner, writer and popup are gone before the subclass
            // handles the result.
            TearDownBleActivities();
            
            ActivityFinishedWithResult(gattRxTxWriteResult);
        }

        private void TearDownBleWriter()
        {
            this.LogTrace(">>>" + nameof(TearDownBleWriter));

            // Check already stopped
            if (_bluetoothBaseWriter == null)
            {
                return;
            }

            this.LogInfo($"{nameof(TearDownBleWriter)}()");

            // DeInit Task
            _bluetoothBaseWriter.Cancel();
            // After Cancel, the handlers are detached and the field cleared, so a later teardown
            // returns at the null check.
            _bluetoothBaseWriter.ActivityIndicator -= OnBluetoothWriterActivity;
            _bluetoothBaseWriter.ActivityFinished -= OnBluetoothActivityFinished;
            _bluetoothBaseWriter = null;

            this.LogTrace("<<<" + nameof(TearDownBleWriter));
        }

        private void TearDownBleActivities()
        {
            // Order is scanner, writer, popup; each step checks its own field, so calls from
            // sleep, NFC, popup close and the writer's finish can overlap without doubling work.
            TearDownBleScanner();
            TearDownBleWriter();
            CloseProgressPopup();
        }

        //--Popups
        private void OnProgressPopupPageClose()
        {
            // CloseProgressPopup detaches this handler before popping, so the pop it performs
            // cannot call back in here.
            this.LogInfo($"{nameof(OnProgressPopupPageClose)}()");

            // DeInitialize all services
            TearDownBleActivities();
        }

        /// <summary>
        /// Declaration order is the progress order: with five members, Searching shows 1/5 (0.2)
        /// and Disconnecting 5/5 (1.0).
        /// </summary>
        private enum BleCommunicationState
        {
            Searching,
            Connecting,
            Reading,
            Writing,
            Disconnecting
        }

        private void ProgressPopupShowState(BleCommunicationState currentState, string messageString)
        {
            // Runs on the main thread; the field is read into a local once so the null check and
            // the updates see the same popup.
            Device.BeginInvokeOnMainThread(() =>
            {
                // CloseProgressPopup may clear the field on another thread meanwhile.
                var progressPopupPage = _progressPopupPage;
                if (progressPopupPage == null)
                {
                    return;
                }
                // Use position on list as order!
                var current = Array.IndexOf(Enum.GetValues(currentState.GetType()), currentState) + 1;
                var max = Enum.GetNames(typeof(BleCommunicationState)).Length;
                // Example: Reading sits at index 2, so current is 3, max is 5, progress is 0.6 and
                // the message reads "3/5 - " followed by the given text.
                var newProgress = (double)current / (double)max;
                // An unchanged fraction returns early, so a new text for the same step is not
                // shown either.
                if (_oldProgress.Equals(newProgress))
                {
                    return;
                }
                progressPopupPage.Message = $"{current}/{max} - {messageString}";
                progressPopupPage.Progress = newProgress;
                _oldProgress = newProgress;

            });
        }

        protected void OnBluetoothWriterActivity(GattRxTxState gattRxTxState, double progress)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_progressPopupPage == null)
                {
                    return;
                }
                // Only the four connection states map to popup steps; any other GATT state leaves
                // the popup unchanged. ProgressPopupShowState posts again to the main thread and
                // checks the popup itself.
                switch (gattRxTxState)
                {
                    case GattRxTxState.Connecting:
                        ProgressPopupShowState(BleCommunicationState.Connecting, _textBuilder.GattRxTxStateToString(gattRxTxState));
                        break;
                    case GattRxTxState.Reading:
                        ProgressPopupShowState(BleCommunicationState.Reading, _textBuilder.GattRxTxStateToString(gattRxTxState));
                        break;
                    case GattRxTxState.Writing:
                        ProgressPopupShowState(BleCommunicationState.Writing, _textBuilder.GattRxTxStateToString(gattRxTxState));
                        break;
                    case GattRxTxState.Disconnecting:
                        ProgressPopupShowState(BleCommunicationState.Disconnecting, _textBuilder.GattRxTxStateToString(gattRxTxState));
                        break;
                }
            });
        }

        private async Task OpenProgressPopup()
        {
            // Reset so the first step, Searching at 0.2, differs from the stored value and is
            // shown.
            _oldProgress = 0.0;

            var progressPopupPage = new ProgressPopupPage(1);
            _progressPopupPage = progressPopupPage;
            _progressPopupPage.SensorId = _sensorId;

            _progressPopupPage.PopupPageClose += OnProgressPopupPageClose;
            // The screen stays on while the popup is open; CloseProgressPopup switches this off.
            DeviceDisplay.KeepScreenOn = true;
            await PopupNavigation.Instance.PushAsync(_progressPopupPage);
            MonitorClassMemoryUsage(new WeakReference(progressPopupPage, true));
        }

        private void CloseProgressPopup()
        {
            // Already closed?
            if (_progressPopupPage == null) return;

            this.LogTrace(">>>" + nameof(CloseProgressPopup));

            // Detaching and clearing happen at once on the calling thread, so later calls return
            // early and pending progress callbacks find no popup; the pop itself is posted to the
            // main thread.
            _progressPopupPage.PopupPageClose -= OnProgressPopupPageClose;
            _progressPopupPage = null;

            Device.BeginInvokeOnMainThread(async () =>
            {
                this.LogInfo($"{nameof(CloseProgressPopup)}()");
                DeviceDisplay.KeepScreenOn = false;

                // Make sure the popup stack is not empty, because sometimes the device was so fast that even there is a segfault!
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    // Popping only when the stack holds a page avoids popping an empty stack when
                    // the popup is already gone.
                    await PopupNavigation.Instance.PopAsync();
                }
            });

            this.LogTrace("<<<" + nameof(CloseProgressPopup));
        }

        protected static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            if (Application.Current is App app)
            {
                app.MonitorClassMemoryUsage(weakReference);
            }
        }
    }
}
