namespace DataModel.Ble
{
    /// <summary>
    /// Steps of one GATT exchange, in the order they happen.
    /// </summary>
    public enum GattRxTxState
    {
        Connecting,
        Reading,
        Writing,
        Disconnecting
    }
}
