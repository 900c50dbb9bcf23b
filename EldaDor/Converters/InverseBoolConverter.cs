/*
 * Negates a bool in both directions, so ConvertBack undoes Convert; a non-bool value, including
 * null, throws at the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EldaDor.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
    }
}
