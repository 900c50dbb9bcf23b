// Stands in for GoogleVisionBarCodeScanner.Methods and BarcodeFormats: the scanner's switches, and codes read from an image with ZXing.Net.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZXing;

namespace GoogleVisionBarCodeScanner
{
    [Flags]
    public enum BarcodeFormats
    {
        QRCode = 1
    }

    public static class Methods
    {
        private static BarcodeFormats _formats = BarcodeFormats.QRCode;

        /// <summary>Whether the camera views detect codes; read by CameraView.</summary>
        public static bool IsScanning { get; private set; } = true;

        public static void SetSupportBarcodeFormat(BarcodeFormats formats) => _formats = formats;

        public static void SetIsScanning(bool isScanning) => IsScanning = isScanning;

        // The phone shows no camera light.
        public static void ToggleFlashlight() { }

        public static async Task<bool> AskForRequiredPermission() =>
            await Permissions.RequestAsync<Permissions.Camera>() == PermissionStatus.Granted;

        /// <summary>Reads the codes of the supported formats in a BMP image (24 or 32 bits a pixel, not compressed).</summary>
        public static Task<List<BarcodeResult>> ScanFromImage(byte[] imageArray) => Task.Run(() =>
        {
            var pixels = BmpPixels(imageArray, out var width, out var height, out var format);
            var possibleFormats = new List<BarcodeFormat>();
            if (_formats.HasFlag(BarcodeFormats.QRCode))
                possibleFormats.Add(BarcodeFormat.QR_CODE);
            var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = possibleFormats, TryHarder = true } };
            var results = reader.DecodeMultiple(pixels, width, height, format) ?? new Result[0];
            return results.Select(result => new BarcodeResult { RawValue = result.Text }).ToList();
        });

        // The pixel rows of the BMP, top row first, without row padding.
        private static byte[] BmpPixels(byte[] bmp, out int width, out int height, out RGBLuminanceSource.BitmapFormat format)
        {
            if (bmp == null || bmp.Length < 54 || bmp[0] != 'B' || bmp[1] != 'M' || BitConverter.ToInt32(bmp, 30) != 0)
                throw new ArgumentException("Not an uncompressed BMP image.", nameof(bmp));
            var offset = BitConverter.ToInt32(bmp, 10);
            width = BitConverter.ToInt32(bmp, 18);
            var rows = BitConverter.ToInt32(bmp, 22);
            int bytesPerPixel = BitConverter.ToInt16(bmp, 28) / 8;
            if (bytesPerPixel != 3 && bytesPerPixel != 4)
                throw new ArgumentException("Only 24 and 32 bits a pixel are read.", nameof(bmp));
            format = bytesPerPixel == 3 ? RGBLuminanceSource.BitmapFormat.BGR24 : RGBLuminanceSource.BitmapFormat.BGRA32;
            height = Math.Abs(rows);
            var rowSize = width * bytesPerPixel;
            var stride = (rowSize + 3) / 4 * 4;
            var pixels = new byte[rowSize * height];
            for (var row = 0; row < height; row++)
            {
                // A positive height stores the bottom row first.
                var sourceRow = rows > 0 ? height - 1 - row : row;
                Buffer.BlockCopy(bmp, offset + sourceRow * stride, pixels, row * rowSize, rowSize);
            }
            return pixels;
        }
    }
}
