/*
 * Wraps one discovered BLE device for list display, passing its fields through and adding a label
 * prefix and a signal icon.
 */
using GalaSoft.MvvmLight;
using EldaDor.Models;

namespace EldaDor.ViewModels.Items
{
    public class BleDeviceViewModel : ViewModelBase
    {
        public BleDeviceViewModel(BleBelmetecDevice bleDevice)
        {
            BleDevice = bleDevice;
        }

        public BleBelmetecDevice BleDevice { get; }

        public string CustomerText => BleDevice.CustomerText;

        public string SensorIdText => "Sensor ID: " + BleDevice.SensorId;

        public int SignalStrength => BleDevice.SignalStrength;

        /// <summary>
        /// Picks an icon by signal strength: -50 or higher is high, -75 to -51 is mid, below -75 is
        /// low; for example -60 gives the mid icon.
        /// </summary>
        public string SignalStrengthIconSource
        {
            get
            {
                if (BleDevice.SignalStrength >= -50)
                {
                    return "SignalStrengthHigh.png";
                }
                if (BleDevice.SignalStrength >= -75)
                {
                    return "SignalStrengthMid.png";
                }
                return "SignalStrengthLow.png";
            }
        }
    }
}
