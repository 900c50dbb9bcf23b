/*
 * Turns sensor and Bluetooth states into localized display text for the text-builder interface.
 * Each method maps its input either to a Strings resource or to a formatted value with units.
 * Disabled features yield Strings.Disabled, and enum values that are not mapped fall back to an
 * empty string or to Strings.UnknownError.
 */
using System.Runtime.InteropServices.ComTypes;
using Language;
using EldaDor.Interfaces;
using DataModel.Ble;
using DataModel.Glog;

namespace EldaDor
{
    public class XamFormsTextBuilder : ITextBuilder
    {
        public string BatteryStatus(double? batteryUsedCapacity)
        {
            // A null capacity gives an empty string instead of a battery state; any other value
            // goes through BatteryCapacity, and its State is converted to text.
            if (batteryUsedCapacity == null)
                return string.Empty;
            return EnumConverter.ToText(new DataModel.BatteryCapacity(batteryUsedCapacity).State, true);
        }

        public string TemperatureRange(bool isActive, double thresholdLower, double thresholdUpper)
        {
            if (isActive == false)
                return Strings.Disabled;
            string unitC = "°C";
            // Numbers use the current culture's format; for example, 2 and 8 give "2 °C", the
            // localized To text and "8 °C", with two spaces on each side of To.
            return $"{thresholdLower} {unitC}  {Strings.To}  {thresholdUpper} {unitC}";
        }

        public string HumidityRange(bool isActive, double thresholdUpper)
        {
            if (isActive == false)
                return Strings.Disabled;
            string unitP = "%rH";
            // Only the upper threshold is shown; for example, 80 gives "80 %rH".
            return $"{thresholdUpper} {unitP}";
        }

        public string RecordStatus(bool powerDown) =>
             (powerDown) ? Strings.IsStopped : Strings.IsActive;

        public string GattRxTxStateToString(GattRxTxState gattRxTxState)
        {
            switch (gattRxTxState)
            {
                case GattRxTxState.Connecting:
                    return Strings.BleConnecting;
                case GattRxTxState.Reading:
                    return Strings.BleReadingData;
                case GattRxTxState.Writing:
                    return Strings.BleWritingData;
                case GattRxTxState.Disconnecting:
                    return Strings.BleDisconnecting;
                // Any other state gives an empty string, so no status text is shown.
                default:
                    return string.Empty;
            }
        }

        public string ReadDataResultToString(GattRxTxReadResult gattRxTxReadResult)
        {
            switch (gattRxTxReadResult)
            {
                // All eight failure results collapse into one message; only success and user
                // cancellation get their own text.
                case GattRxTxReadResult.UnknownError:
                case GattRxTxReadResult.CannotConnectDevice:
                case GattRxTxReadResult.NotFoundExpectedService:
                case GattRxTxReadResult.NotFoundExpectedCharacteristics:
                case GattRxTxReadResult.FoundCharacteristicsButNotReadableFlag:
                case GattRxTxReadResult.CanNotWriteData:
                case GattRxTxReadResult.CanNotReadData:
                case GattRxTxReadResult.CanNotStartReceivingData:
                    return Strings.NoValidDataReceived;
                case GattRxTxReadResult.Successful:
                    return Strings.Successful;
                case GattRxTxReadResult.CancellationRequested:
                    return Strings.CancellationByUser;
                default:
                    // Values not listed, including undefined numeric casts, show UnknownError.
                    return Strings.UnknownError;
            }
        }

        public string GlogValidationToString(GlogValidation glogValidation)
        {
            switch (glogValidation)
            {
                // Every CRC failure and every value-check failure reports the same invalid-format
                // message.
                case GlogValidation.InvalidGuidACrc:
                case GlogValidation.InvalidGuidBCrc:
                case GlogValidation.InvalidConfigurationCrc:
                case GlogValidation.InvalidHistoryCrc:
                case GlogValidation.InvalidMeasurementDataCrc:
                case GlogValidation.InvalidSensor:
                case GlogValidation.InvalidConfigurationValue:
                case GlogValidation.InvalidMeasureValue:
                    return Strings.InvalidSensorDataFormat;
                case GlogValidation.Successful:
                    return Strings.Successful;
                default:
                    return Strings.UnknownError;
            }
        }
    }
}
