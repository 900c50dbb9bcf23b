using System;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel for the temperature / humidity event records of the environmental data list.
    /// </summary>
    public class EnvironmentalConditionViewModel : ListItemViewModelBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="temperatureValue">The measured temperature value.</param>
        /// <param name="temperatureActive">True if temperature limits are set and enabled.</param>
        /// <param name="temperatureLowerLimit">The temperature lower limit.</param>
        /// <param name="temperatureUpperLimit">The temperature upper limit.</param>
        /// <param name="humidityValue">The measured humidity value.</param>
        /// <param name="humidityActive">True if a humidity limit is set and enabled.</param>
        /// <param name="humidityUpperLimit">The humidity upper limit.</param>
        public EnvironmentalConditionViewModel(DateTime timestamp, double temperatureValue, bool temperatureActive, double temperatureLowerLimit, double temperatureUpperLimit, double humidityValue, bool humidityActive, double humidityUpperLimit)
            : base(timestamp)
        {
            // Value formatting uses the current culture, so the decimal separator follows the
            // device locale.
            TemperatureValue = $"{temperatureValue:0.0} °C";
            // Inactive limits always give the normal color, even when the value lies outside the
            // limit values.
            if (!temperatureActive)
            {
                TemperatureTextColor = (Color)Application.Current.Resources["CommonTextColor"];
            }
            else if (temperatureValue < temperatureLowerLimit)
            {
                TemperatureTextColor = (Color)Application.Current.Resources["CommonSignalBlueColor"];
            }
            else if (temperatureValue > temperatureUpperLimit)
            {
                TemperatureTextColor = (Color)Application.Current.Resources["CommonSignalRedColor"];
            }
            else
            {
                TemperatureTextColor = (Color)Application.Current.Resources["CommonTextColor"];
            }

            // Humidity has only an upper limit. Exceeding it is shown in the green signal color,
            // not red.
            HumidityValue = $"{humidityValue:0.0} %rH";
            if (!humidityActive)
            {
                HumidityTextColor = (Color)Application.Current.Resources["CommonTextColor"];
            }
            else if (humidityValue > humidityUpperLimit)
            {
                HumidityTextColor = (Color)Application.Current.Resources["CommonSignalGreenColor"];
            }
            else
            {
                HumidityTextColor = (Color)Application.Current.Resources["CommonTextColor"];
            }
        }

        /// <summary>
        /// The measured temperature value.
        /// </summary>
        public string TemperatureValue { get; }

        /// <summary>
        /// The temperature text color for Xamarin.Forms.
        /// </summary>
        /// <remarks>
        /// Normal: CommonTextColor.
        /// Lower limit exceeded: CommonSignalBlueColor.
        /// Upper limit exceeded: CommonSignalRedColor.
        /// </remarks>
        public Color TemperatureTextColor { get; }

        /// <summary>
        /// The measured humidity value.
        /// </summary>
        public string HumidityValue { get; }

        /// <summary>
        /// The humidity text color for Xamarin.Forms.
        /// </summary>
        /// <remarks>
        /// Normal or upper limit not exceeded: CommonTextColor.
        /// Upper limit exceeded: CommonSignalGreenColor.
        /// </remarks>
        public Color HumidityTextColor { get; }
    }
}
