using System;
using System.Globalization;
using Xamarin.Forms;

namespace EldaDor.Converters
{
    /// <summary>
    /// RSSI in dBm to its icon: -50 and above high, -75 and above mid, below that low.
    /// </summary>
    public class SignalStrengthToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var signalStrength = System.Convert.ToInt32(value);
            if (signalStrength >= -50)
            {
                return "SignalStrengthHigh.png";
            }
            return signalStrength >= -75 ? "SignalStrengthMid.png" : "SignalStrengthLow.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
