using System;
using System.Globalization;
using Xamarin.Forms;

namespace EldaDor.Converters
{
    /// <summary>
    /// A shown row takes its share of the grid, a hidden row has no height.
    /// </summary>
    public class BooleanToRowVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? GridLength.Star : new GridLength(0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
