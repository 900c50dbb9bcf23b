/*
 * Base view model for a listed BLE sensor, holding its ID, customer text and a signal strength.
 * Every signal value passes through a smoothing helper before it is stored and announced.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using DataModel.Ble;
using Language;

namespace EldaDor.ViewModels.Items
{
    public class BleDeviceCommonViewModel : ObservableRecipient
    {
        private int _signalStrength;
        private string _customerText = string.Empty;
        private readonly SignalStrengthHelper _signalStrengthHelper = new();

        /// <summary>
        /// Used for a placeholder entry: the dashed ID, empty text and a signal strength of 0.
        /// </summary>
        protected BleDeviceCommonViewModel()
        {
            SensorId = "------------";
            CustomerText = string.Empty;
        }
        protected BleDeviceCommonViewModel(string sensorId, string customerText, int signalStrength)
        {
            // Assigned to the field directly, so no change notification is raised during
            // construction.
            _customerText = customerText;
            SensorId = sensorId;
            // Goes through the setter, so even the first reading is smoothed.
            SignalStrength = signalStrength;
        }

        internal string SensorId { get; }

        public string LabeledSensorId => Strings.SensorId + ": " + SensorId;

        public string CustomerText
        {
            get => _customerText;
            protected set => SetProperty(ref _customerText, value);
        }

        public int SignalStrength
        {
            get => _signalStrength;

            // The stored value is the smoothed one, so reading SignalStrength back can differ from
            // the value just assigned.
            set => SetProperty(ref _signalStrength, _signalStrengthHelper.Smooth(value));
        }
    }
}
