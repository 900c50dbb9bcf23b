using System;
using EldaDor.Models;
using DataModel.Ble;
using DataModel.Extension;
using Language;

namespace EldaDor.ViewModels.Items
{
    /// <summary>
    /// A ViewModel that is responsible for presenting a device in the search mode.
    /// </summary>
    public class BleDeviceSearchViewModel : BleDeviceCommonViewModel
    {
        /// <summary>
        /// The backing field for the LastReadTimeString property.
        /// </summary>
        private string _lastReadTimeString;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BleDeviceSearchViewModel() => Identifier = Guid.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bleDevice">The BLE device record.</param>
        /// <param name="extendedData">The extended advertisement data.</param>
        /// <param name="setReadFlag">True if a read event record has been created.</param>
        public BleDeviceSearchViewModel(BleBelmetecDevice bleDevice, ExtendedAdvertisementData extendedData, bool setReadFlag)
            : base(bleDevice.SensorId, bleDevice.CustomerText, bleDevice.SignalStrength)
        {
            // The identifier is fixed at construction and has no setter, so Update cannot move the
            // view model to another device.
            Identifier = bleDevice.Identifier;
            // ReadFlag is likewise get-only, so it keeps the value given at construction for the
            // life of the item.
            ReadFlag = setReadFlag;
            SetExtendedData(extendedData);
        }

        /// <summary>
        /// The local last read timestamp as a string.
        /// </summary>
        public string LastReadTimeString
        {
            get => _lastReadTimeString;
            private set => SetProperty(ref _lastReadTimeString, value);
        }

        /// <summary>
        /// The local last read timestamp.
        /// </summary>
        internal DateTime LastReadTimestamp { get; private set; }

        /// <summary>
        /// True if a read event record has been created.
        /// </summary>
        public bool ReadFlag { get; }

        /// <summary>
        /// Update the data.
        /// </summary>
        /// <param name="customerText">The customer free text.</param>
        /// <param name="signalStrength">The current RSSI signal strength.</param>
        /// <param name="extendedData">The extended advertisement data.</param>
        public void Update(string customerText, int signalStrength, ExtendedAdvertisementData extendedData)
        {
            CustomerText = customerText;
            SignalStrength = signalStrength;
            SetExtendedData(extendedData);
        }

        /// <summary>
        /// Set the extended advertisement data.
        /// </summary>
        /// <param name="extendedData">The extended advertisement data.</param>
        private void SetExtendedData(ExtendedAdvertisementData extendedData)
        {
            // When the advertisement carries no extended data, the previous timestamp and text
            // stay unchanged instead of being cleared. For a new item they stay at their defaults.
            if (extendedData == null) return;
            // The raw timestamp is kept next to the formatted string so callers can compare times
            // without parsing localized text.
            LastReadTimestamp = extendedData.LastReadTime;
            // The formatted text uses the current culture and local time zone at the moment of the
            // call; it is not refreshed if either changes later.
            LastReadTimeString = $"{Strings.Read}: {extendedData.LastReadTime.ToLocalTimeCurrentCultureString()}";
        }

        /// <summary>
        /// The device Identifier (MAC address).
        /// </summary>
        public Guid Identifier { get; }
    }
}
