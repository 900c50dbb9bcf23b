using System;

namespace DataModel.Ble
{
    /// <summary>
    /// One-shot timer of a GATT exchange: TimerStart arms the full due time again, TimerStop
    /// suspends it.
    /// </summary>
    public interface IBleGattRxTxTimeout
    {
        void CreatedAndStartTimer(int dueTimeInMilliseconds, Action elapsedHandler);

        void StopAndDisposeTimer();

        void TimerStart();

        void TimerStop();
    }
}
