/*
 * Holds a sensor ID and a battery capacity as strings, each raising a change notification through
 * SetProperty when set, for binding in a delivery-condition view.
 */
namespace EldaDor.ViewModels.Pages
{
    public class SensorDetailDeliveryConditionViewModel : CommonViewModel
    {
        private string _sensorId;
        private string _batteryCapacity;
        public string SensorId
        {
            get => _sensorId;
            set => SetProperty(ref _sensorId, value);
        }
        public string BatteryCapacity
        {
            get => _batteryCapacity;
            set => SetProperty(ref _batteryCapacity, value);
        }
    }
}
