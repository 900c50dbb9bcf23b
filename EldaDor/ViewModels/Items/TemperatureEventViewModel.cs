/*
 * Formats one temperature event for a list: the measured value with one decimal and the peak as a
 * whole number, each followed by °C. It also picks a text colour from the application resources by
 * event type.
 */
using DataModel.Glog;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Items
{
    public class TemperatureEventViewModel : ListItemViewModelBase
    {
        public TemperatureEventViewModel(System.DateTime timestamp, EventType type, double temperatureValue, int peakValue) : base(timestamp)
        {
            TemperatureValue = $"{temperatureValue:0.0} °C";
            PeakValue = $"{peakValue} °C";
            // Example: 21.456 shows as "21.5 °C". Any event type other than high or low uses the
            // common text colour.
            switch (type)
            {
                case EventType.TemperatureHigh:
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["CommonSignalRedColor"];
                    break;
                case EventType.TemperatureLow:
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["CommonSignalBlueColor"];
                    break;
                default:
                    TextColor = (Color)Xamarin.Forms.Application.Current.Resources["CommonTextColor"];
                    break;
            }
        }

        public string TemperatureValue { get; }
        public string PeakValue { get; }
        public Color TextColor { get; }
    }
}
