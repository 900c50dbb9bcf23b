/*
 * Declares a cancellable Bluetooth write that reports its progress and its final result through
 * events.
 */
using DataModel.Ble;
using System;
namespace EldaDor.Services
{
    public interface IBluetoothBaseWriter
    {
        event Action<GattRxTxState, double> ActivityIndicator;

        event Action<GattRxTxWriteResult> ActivityFinished;

        void Start();

        void Cancel();
    }
}
