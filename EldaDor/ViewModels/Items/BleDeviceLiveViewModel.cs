using System;
using DataModel.Ble;
using DataModel.Extension;
using Xamarin.Forms;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel that is responsible for presenting a device in the live mode.
    /// </summary>
    public class BleDeviceLiveViewModel : BleDeviceCommonViewModel
    {
        /// <summary>
        /// The backing field for the Humidity property.
        /// </summary>
        private double _humidity;

        /// <summary>
        /// The backing field for the RemainingBatteryLevel property.
        /// </summary>
        private int _remainingBatteryLevel;

        /// <summary>
        /// The backing field for the Temperature property.
        /// </summary>
        private double _temperature;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BleDeviceLiveViewModel() => LastUpdated = DateTime.UtcNow;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sensorId">The device SensorID.</param>
        /// <param name="customerText">The device custom text.</param>
        /// <param name="signalStrength">The current RSSI signal strength.</param>
        /// <param name="extendedData">The extended advertisement data.</param>
        public BleDeviceLiveViewModel(string sensorId, string customerText, int signalStrength, ExtendedAdvertisementData extendedData)
            : base(sensorId, customerText, signalStrength)
        {
            // The extended data is not checked for null here, unlike in the search view model, so
            // callers pass a non-null value.
            Temperature = extendedData.Temperature;
            Humidity = extendedData.Humidity;
            RemainingBatteryLevel = extendedData.RemainingBatteryLevelInPercent;
            // Set after the readings so the timestamp marks the moment all three values were
            // refreshed.
            LastUpdated = DateTime.UtcNow;
        }

        /// <summary>
        /// The sensor temperature in °C.
        /// </summary>
        public double Temperature
        {
            get => _temperature;
            private set => SetProperty(ref _temperature, value);
        }

        /// <summary>
        /// The sensor humidity in % rH.
        /// </summary>
        public double Humidity
        {
            // The stored value is kept raw; only the getter clamps it through IsWithin with the
            // bounds 0 and 99.9 and a step of 0.1, so bindings never see the unclamped reading.
            get => _humidity.IsWithin(0, 99.9, 0.1);
            // SetProperty compares against the raw field, so a change notification still fires
            // when two raw values clamp to the same displayed value.
            private set => SetProperty(ref _humidity, value);
        }

        /// <summary>
        /// The remaining battery level in %.
        /// </summary>
        public int RemainingBatteryLevel
        {
            get => _remainingBatteryLevel;
            private set => SetProperty(ref _remainingBatteryLevel, value);
        }

        /// <summary>
        /// The last updated timestamp (UTC).
        /// </summary>
        public DateTime LastUpdated;

        /// <summary>
        /// Update the data.
        /// </summary>
        /// <param name="customerText">The customer free text.</param>
        /// <param name="signalStrength">The current RSSI signal strength.</param>
        /// <param name="extendedData">The extended advertisement data.</param>
        public void Update(string customerText, int signalStrength, ExtendedAdvertisementData extendedData)
        {
            // The base properties are assigned before the readings. LastUpdated is set last, so it
            // reflects the end of the refresh.
            CustomerText = customerText;
            SignalStrength = signalStrength;
            Temperature = extendedData.Temperature;
            Humidity = extendedData.Humidity;
            RemainingBatteryLevel = extendedData.RemainingBatteryLevelInPercent;
            // LastUpdated is a plain field, so no change notification is raised for it.
            LastUpdated = DateTime.UtcNow;
        }
    }
}
