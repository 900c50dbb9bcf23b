using System;
using System.Globalization;
using Xamarin.Forms;

namespace EldaDor.Converters
{
    /// <summary>
    /// Remaining battery in percent to its icon: 50 and above high, 20 and above mid, below that low.
    /// </summary>
    public class RemainingBatteryCapacityToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var remainingPercent = System.Convert.ToInt32(value);
            if (remainingPercent >= 50)
            {
                return "BatteryHigh.png";
            }
            return remainingPercent >= 20 ? "BatteryMid.png" : "BatteryLow.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
