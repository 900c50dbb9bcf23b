/*
 * Lists NFC stop-sensor status messages and a delegate type that passes one message to a listener.
 */
namespace EldaDor.Interfaces
{
    public enum NfcServiceMessage
    {
        SensorAlreadyStopped,
        NoStopPinSet,
        PinIsInvalid,
        SensorCanNotBeWritten,
        RemoveDevice,
        DeviceRemoved,
        StopSensorDone
    }

    public delegate void NfcServiceMessageDelegate(NfcServiceMessage message);
}
