/*
 * Runs the sensor-writing wizard. It checks camera permission, scans a QR code whose sensor data
 * becomes the model, scans a barcode whose text sets the sensor ID, and then opens the details
 * page that performs the write. Each scanner page is pushed with its result handler attached and
 * removed with it detached, so a finished step raises no further results. The fields for the two
 * scanner pages and the model carry state between the steps. A failed step vibrates, waits two
 * seconds and turns scanning back on for the same page.
 */
using DataModel.Json;
using EldaDor.Models;
using EldaDor.Pages.Modeless;
using Logging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Lang = Language.Strings;

namespace EldaDor.ViewModels.Pages
{
    public class WriteSensorViewModel : CommonBleViewModel
    {
        private ScanQrCodePage _scanQrCodePage;
        private ScanBarcodePage _scanBarcodePage;

        private GlogSensorModel _glogSensorModel;

        #region Constructor / Destructor
        public WriteSensorViewModel()
        {
            this.LogInfo($"{nameof(WriteSensorViewModel)}()");

            StartWizardCommand = new Command(StartWizardExecute);
        }
        #endregion

        public ICommand StartWizardCommand { get; }

        /// <summary>
        /// Used only for the permission alert. When it is null, that alert is skipped.
        /// </summary>
        public ContentPage Page { private get; set; }

        // -------------------------------------------------------------------------------
        #region Wizard: 1. Scan Qr Code
        private ScanQrCodePage PushScanQrCodePage()
        {
            var scanQrCodePage = new ScanQrCodePage();
            scanQrCodePage.QrCodeResultEvent += OnScanQrCodeResultEvent;
            this.LogInfo($"{nameof(Shell)}.{nameof(Shell.Current)}.Navigation.PushAsync({nameof(ScanQrCodePage)}())");
            // Not awaited, so the page is returned at once and can be stored in its field for the
            // later removal.
            _ = Shell.Current.Navigation.PushAsync(scanQrCodePage);
            return scanQrCodePage;
        }

        private void RemoveScanQrCodePage(ScanQrCodePage scanQrCodePage)
        {
            // Detached first so a late result cannot start the next step a second time.
            scanQrCodePage.QrCodeResultEvent -= OnScanQrCodeResultEvent;
            Shell.Current.Navigation.RemovePage(scanQrCodePage);
        }
        #endregion
        #region Wizard: 2. Scan Barcode
        private ScanBarcodePage PushScanBarcodePage()
        {
            var scanBarcodePage = new ScanBarcodePage();
            scanBarcodePage.BarcodeResultEvent += OnScanBarcodeResultEvent;
            this.LogInfo($"{nameof(Shell)}.{nameof(Shell.Current)}.Navigation.PushAsync({nameof(ScanBarcodePage)}())");
            _ = Shell.Current.Navigation.PushAsync(scanBarcodePage);
            return scanBarcodePage;
        }

        private void RemoveScanBarcodePage(ScanBarcodePage scanBarcodePage)
        {
            scanBarcodePage.BarcodeResultEvent -= OnScanBarcodeResultEvent;
            Shell.Current.Navigation.RemovePage(scanBarcodePage);
        }
        #endregion
        #region Wizard: 3. QR-Scanner push next page

        private async void StartWizardExecute()
        {
            // When permission is denied, an alert is shown and no scanner page is pushed.
            bool isGranted = await GoogleVisionBarCodeScanner.Methods.AskForRequiredPermission();
            if (!isGranted)
            {
                _ = Page?.DisplayAlert(Lang.MessageHeaderError, Lang.CameraPermissionRequired, Lang.Ok);
                return;
            }

            //-------------- start with ScanQrCodePage
            _scanQrCodePage = PushScanQrCodePage();
        }
        private async void OnScanQrCodeResultEvent(ISensorData sensorData)
        {
            try
            {
                // When building the model from the scanned data throws, the QR page stays open and
                // the catch block re-arms it.
                _glogSensorModel = new GlogSensorModel(sensorData);

                //-------------- next page after QrCode detection
                RemoveScanQrCodePage(_scanQrCodePage);
                _scanBarcodePage = PushScanBarcodePage();
            }
            catch (Exception exception)
            {
                this.LogWarn($"OnBarcodeDetected() -> {exception.Message}");

                Vibration.Vibrate();
                await Task.Delay(2000);

                // Turns scanning back on after the 2 s pause so the user can try another code.
                _scanQrCodePage.IsScanning = true;
            }
        }
        private async void OnScanBarcodeResultEvent(string sensorId)
        {
            try
            {
                if (_glogSensorModel != null)
                {
                    // The scanned barcode text overrides the sensor ID held in the model.
                    _glogSensorModel.SensorId = sensorId;
                }

                RemoveScanBarcodePage(_scanBarcodePage);

                this.LogInfo($"{nameof(Shell)}.{nameof(Shell.Current)}.Navigation.PushAsync({nameof(WriteSensorDetailsPage)}())");
                // The details page receives the same model instance, so the ID set above is the
                // one written.
                WriteSensorDetailsPage writeSensorDetailsPage = new(_glogSensorModel);
                await Shell.Current.Navigation.PushAsync(writeSensorDetailsPage);
            }
            catch (Exception exception)
            {
                this.LogWarn($"OnBarcodeDetected() -> {exception.Message}");

                Vibration.Vibrate();
                await Task.Delay(2000);

                // Turns scanning back on after the 2 s pause so the barcode can be read again.
                _scanBarcodePage.IsScanning = true;
            }
        }
        #endregion
        // -------------------------------------------------------------------------------

        #region Page Appearing
        internal void OnPageAppearing()
        {
            IsBusy = true;
            // Runs synchronously, so IsBusy is set and cleared within this one call.
            OnBlePageAppearing();
            IsBusy = false;
        }
        #endregion

        #region Page Disappearing

        internal void OnPageDisappearing()
        {
        }
        #endregion
    }
}
