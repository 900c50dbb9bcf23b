namespace DataModel.Ble
{
    /// <summary>
    /// Outcome of a GATT exchange. Failed is the state of a job that has no outcome yet.
    /// </summary>
    public enum GattRxTxReadResult
    {
        Failed,
        Successful,
        UnknownError,
        CannotConnectDevice,
        NotFoundExpectedService,
        NotFoundExpectedCharacteristics,
        FoundCharacteristicsButNotReadableFlag,
        CanNotWriteData,
        CanNotReadData,
        CanNotStartReceivingData,
        CancellationRequested
    }
}
