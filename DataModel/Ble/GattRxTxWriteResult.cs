namespace DataModel.Ble
{
    /// <summary>
    /// Outcome of a BLE write job: WriteProfile is a failed configuration write, FactoryReset a
    /// failed reset.
    /// </summary>
    public enum GattRxTxWriteResult
    {
        Success,
        NotInDeliveryCondition,
        WriteSchedule,
        WriteProfile,
        FactoryReset,
        TransmitTimeout,
        UnknownError
    }
}
