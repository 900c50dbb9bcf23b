// Stands in for Xamarin.Essentials.DeviceDisplay and DisplayInfo: the phone's screen, as the Xamarin.Forms platform reports it.
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        /// <summary>The screen in pixels, and the pixels per device-independent unit.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var info = Device.Info;
                return new DisplayInfo(info.PixelScreenSize.Width, info.PixelScreenSize.Height, info.ScalingFactor);
            }
        }

        /// <summary>True while the app keeps the screen from turning off; read by the phone.</summary>
        public static bool KeepScreenOn { get; set; }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }
}
