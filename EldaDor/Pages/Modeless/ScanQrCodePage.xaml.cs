/*
 * Turns a QR code into an ISensorData profile and raises it through QrCodeResultEvent. The code
 * comes either from the live camera scanner or from an image inside a PDF the user picks. Both
 * paths end in HandleScanResult, which tries each barcode's raw value and stops at the first that
 * parses. The scanner is paused while a file is picked and turned back on whenever no profile
 * results; after a success this page leaves it as it is. PDF images are read with PdfSharp, and
 * only Flate-compressed 8-bit DeviceRGB image XObjects are turned into bitmaps.
 */
using DataModel;
using DataModel.Interfaces;
using DataModel.Json;
using EldaDor.Helpers;
using EldaDor.PlatformInterfaces;
using EldaDor.Services;
using GoogleVisionBarCodeScanner;
using Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace EldaDor.Pages.Modeless
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanQrCodePage : ContentPage
    {
        #region public members

        /// <summary>
        /// Raised once per scan with the first profile that parses; never raised when no barcode
        /// yields a profile.
        /// </summary>
        public event Action<ISensorData> QrCodeResultEvent;

        #endregion

        #region private members

        /// <summary>
        /// One instance serves every page and is passed to each ProfileFromQrCode attempt.
        /// </summary>
        private static readonly Md5HashAlgorithm Md5Algorithm = new Md5HashAlgorithm();

        #endregion

        #region constructors and destructors

        public ScanQrCodePage()
        {
            this.LogInfo("ScanQrCodePage()");

            InitializeComponent();

            // Restricts detection to QR codes before the page starts scanning.
            GoogleVisionBarCodeScanner.Methods.SetSupportBarcodeFormat(BarcodeFormats.QRCode);
            On<iOS>().SetUseSafeArea(true);

            // Starts with the torch taken to be off, so only the "on" button shows.
            SetFlashlightButtonsVisibility(false);
        }

        #endregion

        #region public and internal methods

        /// <summary>
        /// Write-only; the value goes straight to the scanner and is not stored on the page.
        /// </summary>
        public bool IsScanning
        {
            set => GoogleVisionBarCodeScanner.Methods.SetIsScanning(value);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Exactly one button is visible at a time. Since ToggleFlashlight only flips the torch,
        /// this visibility is the page's only record of its state.
        /// </summary>
        private void SetFlashlightButtonsVisibility(bool isTorchOn)
        {
            ButtonFlashlightOff.IsVisible = isTorchOn;
            ButtonFlashlightOn.IsVisible = !isTorchOn;
        }

        private void ButtonFlashlightOnClicked(object sender, EventArgs eventArgs)
        {
            this.LogInfo("ButtonFlashlightOnClicked()");

            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
            SetFlashlightButtonsVisibility(true);
        }

        private void ButtonFlashlightOffClicked(object sender, EventArgs eventArgs)
        {
            this.LogInfo("ButtonFlashlightOffClicked()");

            GoogleVisionBarCodeScanner.Methods.ToggleFlashlight();
            SetFlashlightButtonsVisibility(false);
        }

        private void OnBarcodeDetected(object sender, OnDetectedEventArg eventArg)
        {
            // Live detections vibrate on failure as feedback to the user holding the camera.
            HandleScanResult(eventArg.BarcodeResults, true /* vibrate */);
        }

        private async void ButtonFileOpenOnClicked(object sender, EventArgs eventArgs)
        {
            // Pauses the camera while a file is chosen; each early return below turns it back on.
            IsScanning = false;

            var permissionHelper = App.GetService<IPermissionHelper>();
            if (await permissionHelper.CheckAndRequestStorageReadAsync() == false)
            {
                this.LogWarn($"ButtonFileOpenOnClicked() -> Permission '{nameof(permissionHelper.CheckAndRequestStorageReadAsync)}' not granted");
                IsScanning = true;
                return;
            }

            var pickedFile = await FilePicker.PickAsync(
                new PickOptions
                {
                    PickerTitle = Language.Strings.PleaseSelectPdfFile,
                    FileTypes = FilePickerFileType.Pdf
                });

            // A null result means the picker was cancelled or nothing was chosen.
            if (pickedFile == null)
            {
                // gracefully handle error here
                this.LogWarn("ButtonFileOpenOnClicked() -> No valid file selected");
                IsScanning = true;
                return;
            }

            this.LogInfo($"ButtonFileOpenOnClicked() -> select file = '{pickedFile.FullPath}'");

            var pdfStream = await pickedFile.OpenReadAsync();

            using (pdfStream)
            {
                // Only an image exactly 300x300 counts as the QR code, so a 600x600 image is
                // skipped. The first match in page and resource order wins.
                var imageItem = GetImageItemsAsBitmap(pdfStream)
                    .FirstOrDefault(item => item.Width == 300 && item.Height == 300);
                if (imageItem == null)
                {
                    AlertMessage.ShowLong(Language.Strings.NoValidQrCodeInPdfFile);
                    IsScanning = true;
                    return;
                }

                var qrCodeResults = await GoogleVisionBarCodeScanner.Methods.ScanFromImage(imageItem.ImageByteBuffer); 

                HandleScanResult(qrCodeResults, false /* vibrate */);
            }
        }

        /// <summary>
        /// Results are tried in order, and an exception from unusable content is logged before the
        /// next one is tried. An empty list goes straight to the alert.
        /// </summary>
        private void HandleScanResult(List<BarcodeResult> qrCodeResults, bool vibrate)
        {
            foreach (var qrCodeResult in qrCodeResults)
            {
                try
                {
                    var profile = SensorDataFactory.ProfileFromQrCode(qrCodeResult.RawValue, Md5Algorithm);
                    QrCodeResultEvent?.Invoke(profile);
                    return;
                }
                catch (Exception exception)
                {
                    this.LogError(exception);
                }
            }

            AlertMessage.ShowShort(Language.Strings.NoValidQrCodeContent);

            /* vibrate only if from scanning not from loading qr file */
            if (vibrate)
            {
                Vibration.Vibrate();
                // Scanning resumes only after the short alert's delay has passed.
                Task
                    .Delay(AlertMessage.ShortDelayInMilliseconds)
                    .ContinueWith(_ => IsScanning = true);
            }
            else
            {
                IsScanning = true;
            }
        }

        /// <summary>
        /// The result is empty when the stream is not a readable PDF. If reading fails partway, the
        /// images collected so far are still returned.
        /// </summary>
        private static IEnumerable<MemoryBitmap> GetImageItemsAsBitmap(Stream pdfStream)
        {
            var imageItems = new List<MemoryBitmap>();

            try
            {
                var pdfDocument = PdfSharp.Pdf.IO.PdfReader.Open(pdfStream);
                foreach (var page in pdfDocument.Pages)
                {
                    var xObjectDict = page.Elements.GetDictionary("/Resources")?.Elements.GetDictionary("/XObject");
                    if (xObjectDict != null)
                    {
                        foreach (var element in xObjectDict.Elements.Values)
                        {
                            // Only XObjects given as indirect references whose target is a
                            // dictionary are examined.
                            if (!(element is PdfSharp.Pdf.Advanced.PdfReference reference)) continue;
                            if (!(reference.Value is PdfSharp.Pdf.PdfDictionary pdfDictionary)) continue;
                            if (pdfDictionary.Elements.GetString("/Subtype") != "/Image") continue;

                            var imageItem = GetImageItemAsBitmap(pdfDictionary);
                            if (imageItem != null)
                            {
                                imageItems.Add(imageItem);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }

            return imageItems;
        }

        /// <summary>
        /// Returns null unless the image is FlateDecode with 8-bit DeviceRGB samples.
        /// UnfilteredValue holds the decompressed samples, three bytes per pixel, so a 300x300
        /// image gives 270,000 bytes.
        /// </summary>
        private static MemoryBitmap GetImageItemAsBitmap(PdfSharp.Pdf.PdfDictionary pdfDictionary)
        {
            var filter = pdfDictionary.Elements.GetName("/Filter");
            if (filter != "/FlateDecode") return null;

            var colorSpace = pdfDictionary.Elements.GetString("/ColorSpace");
            var bitsPerComponent = pdfDictionary.Elements.GetInteger("/BitsPerComponent");
            if (colorSpace != "/DeviceRGB" || bitsPerComponent != 8) return null;

            var width = pdfDictionary.Elements.GetInteger("/Width");
            var height = pdfDictionary.Elements.GetInteger("/Height");
            var imageBytes = pdfDictionary.Stream.UnfilteredValue;

            return new MemoryBitmap(width, height, imageBytes);
        }

        #endregion
    }
}
