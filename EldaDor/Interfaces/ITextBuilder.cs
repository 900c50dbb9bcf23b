/*
 * Turns battery capacity, temperature and humidity ranges with their active flags, the power-down
 * state and a GATT transfer state into display text.
 */
using DataModel.Ble;

namespace EldaDor.Interfaces
{
    public interface ITextBuilder
    {
        string BatteryStatus(double? batteryUsedCapacity);
        string TemperatureRange(bool isActive, double thresholdLower, double thresholdUpper);
        string HumidityRange(bool isActive, double thresholdUpper);
        string RecordStatus(bool powerDown);
        string GattRxTxStateToString(GattRxTxState gattRxTxState);
    }
}
