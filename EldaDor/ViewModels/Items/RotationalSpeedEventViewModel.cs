/*
 * Turns one rotational-speed event into display strings and a text colour. Both speeds use the N0
 * format, so they are rounded to no decimals with culture group separators and followed by the
 * unit string.
 */
using DataModel.Extension;
using DataModel.Glog;
using Language;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Items
{
    public class RotationalSpeedEventViewModel
    {
        public RotationalSpeedEventViewModel(System.DateTime timestamp, EventType type, double rpmAverageValue, int rpmPeakValue)
        {
            Timestamp = timestamp.ToLocalTimeCurrentCultureString();
            // The double average is rounded by N0; for example 1234.6 shows as "1,235" plus the
            // unit under an English culture.
            RotationalSpeedValue = string.Format("{0:N0} {1}", rpmAverageValue, Strings.RotationalSpeedUnit);
            PeakValue = string.Format("{0:N0} {1}", rpmPeakValue, Strings.RotationalSpeedUnit);

            // Abort events are shown red, warnings blue, and every other event type in the normal
            // text colour; each key must exist in the application resources when this constructor
            // runs.
            switch (type)
            {
                case EventType.MaxRpmForTimeFrameExceededAbort:
                    TextColor = (Color)Application.Current.Resources["CommonSignalRedColor"];
                    break;
                case EventType.MaxRpmForTimeFrameExceededWarning:
                    TextColor = (Color)Application.Current.Resources["CommonSignalBlueColor"];
                    break;
                default:
                    TextColor = (Color)Application.Current.Resources["CommonTextColor"];
                    break;
            }
        }
        public string Timestamp { get; }

        public string RotationalSpeedValue { get; }

        public string PeakValue { get; }

        public Color TextColor { get; }
    }
}
