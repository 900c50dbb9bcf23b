/*
 * Takes a sensor id from the user, either by scanning a QR code with the camera or by typing it by
 * hand. Both paths end in InvokeBarcodeResultEvent, which hides the keyboard and raises
 * BarcodeResultEvent with the id. Typed text is limited to upper-case hex digits. Two pairs of
 * buttons swap visibility: one pair for the flashlight state, and one pair to show whether the
 * typed id is valid.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DataModel.Extension;
using EldaDor.Helpers;
using Logging;
using Entry = Xamarin.Forms.Entry;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanBarcodePage : ContentPage
    {
        /// <summary>
        /// Raised with the accepted sensor id, whether it was scanned or typed.
        /// </summary>
        public event Action<string> BarcodeResultEvent;

        public ScanBarcodePage()
        {
            this.LogInfo("ScanBarcodePage()");
            InitializeComponent();

            GoogleVisionBarCodeScanner.Methods.SetSupportBarcodeFormat(GoogleVisionBarCodeScanner.BarcodeFormats.QRCode);

            On<iOS>().SetUseSafeArea(true);

            SetFlashlightButtonsVisibility(false);
            SetNextButtonVisibility(false, false);
        }

        /// <summary>
        /// Write-only; it passes the value straight to the scanner.
        /// </summary>
        public bool IsScanning
        {
            set
            {
                GoogleVisionBarCodeScanner.Methods.SetIsScanning(value);
            }
        }

        /// <summary>
        /// isVisible false hides both buttons. Otherwise exactly one shows: ButtonNextStep for a
        /// valid id, ButtonDisabled for an invalid one.
        /// </summary>
        void SetNextButtonVisibility(bool isVisible, bool isValidId)
        {
            ButtonNextStep.IsVisible = isVisible && isValidId;
            ButtonDisabled.IsVisible = isVisible && !isValidId;
        }

        /// <summary>
        /// ToggleFlashlight only flips the torch, so which button is visible is the page's only
        /// record of the torch state.
        /// </summary>
        void SetFlashlightButtonsVisibility(bool isTorchOn)
        {
            ButtonFlashlightOff.IsVisible = isTorchOn;
            ButtonFlashlightOn.IsVisible = !isTorchOn;
        }

        void ButtonFlashlightOnClicked(object sender, EventArgs eventArgs)
        {
            this.LogInfo("ButtonFlashlightOnClicked()");
            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
            SetFlashlightButtonsVisibility(true);
        }

        void ButtonFlashlightOffClicked(object sender, EventArgs eventArgs)
        {
            this.LogInfo("ButtonFlashlightOffClicked()");
            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
            SetFlashlightButtonsVisibility(false);
        }

        /// <summary>
        /// The first result that is a valid sensor id is passed on and ends the handler. If reading
        /// a result throws, the error is logged and the next result is tried.
        /// </summary>
        void OnBarcodeDetected(object sender, GoogleVisionBarCodeScanner.OnDetectedEventArg eventArg)
        {
            foreach (var barcode in eventArg.BarcodeResults)
            {
                try
                {
                    string value = barcode.RawValue;

                    if (value.IsValidSensorId())
                    {
                        InvokeBarcodeResultEvent(value);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
            }

            // Reached only when no result held a valid id; scanning is set back on after the
            // alert's delay.
            AlertMessage.ShowShort(Language.Strings.NoValidBarcodeContent);
            Xamarin.Essentials.Vibration.Vibrate();

            Task.Delay(AlertMessage.ShortDelayInMilliseconds).ContinueWith(_ =>
            {
                IsScanning = true;
            });
        }

        void OnSensorIdEntryChanged(object sender, TextChangedEventArgs eventArgs)
        {
            var entry = sender as Entry;

            if (entry is null)
            {
                return;
            }

            if (string.IsNullOrEmpty(eventArgs.NewTextValue))
            {
                SetNextButtonVisibility(false, false);
                return;
            }

            // For example, typing "a1" becomes "A1", and typing "A1G" reverts to "A1".
            if (eventArgs.NewTextValue.IsHexDigitString())
            {
                entry.Text = eventArgs.NewTextValue.ToUpperInvariant();
            }
            else
            {
                // OldTextValue may be null, so an empty string is used instead.
                entry.Text = eventArgs.OldTextValue ?? string.Empty;
            }

            var barcodeText = entry.Text;
            SetNextButtonVisibility(!String.IsNullOrEmpty(barcodeText), barcodeText.IsValidSensorId());
        }

        void InvokeBarcodeResultEvent(string barcodeText)
        {
            App.GetService<PlatformInterfaces.IKeyboardHelper>().HideKeyboard();
            BarcodeResultEvent?.Invoke(barcodeText);
        }

        void ButtonNextStepClicked(object sender, EventArgs eventArgs)
        {
            // The typed id goes through the same path as a scanned one.
            InvokeBarcodeResultEvent(SensorIdEntry.Text);
        }
    }
}
