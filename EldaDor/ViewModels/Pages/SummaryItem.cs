/*
 * Immutable key and value pair for a summary row, with a colour for the value.
 */
using Xamarin.Forms;

#nullable disable

namespace EldaDor.ViewModels.Pages
{
    public class SummaryItem
    {
        public SummaryItem(string key, string value)
        {
            Key = key;
            Value = value;
            // Defaults to the app resource CommonBlueColor; the three-argument constructor chains
            // here and then overwrites it, so that resource must exist either way.
            ValueColor = (Color)Xamarin.Forms.Application.Current.Resources["CommonBlueColor"];
        }

        public SummaryItem(string key, string value, Color valueColor) : this(key, value)
        {
            ValueColor = valueColor;
        }

        public string Key { get; }
        public string Value { get; }
        public Color ValueColor { get; }
    }
}
