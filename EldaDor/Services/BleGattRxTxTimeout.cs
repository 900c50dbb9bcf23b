/*
 * Wraps a one-shot System.Threading.Timer that invokes one stored callback after the due time.
 * CreatedAndStartTimer must run first. After that, TimerStart re-arms the timer with the stored
 * due time, TimerStop suspends it, and StopAndDisposeTimer releases it.
 */
using System;
using System.Threading;
using DataModel.Ble;
using Logging;

namespace EldaDor.Services
{
    public class BleGattRxTxTimeout : IBleGattRxTxTimeout
    {
        private event Action ElapsedHandler;
        private Timer _timer;
        private int _dueTimeInMilliseconds;

        public void CreatedAndStartTimer(int dueTimeInMilliseconds, Action elapsedHandler)
        {
            this.ElapsedHandler = elapsedHandler;
            this._dueTimeInMilliseconds = dueTimeInMilliseconds;
            this._timer = new System.Threading.Timer(this.OnElapsed, null, dueTimeInMilliseconds, Timeout.Infinite);
        }

        public void StopAndDisposeTimer()
        {
            // Clearing the handler before disposing means a callback already queued on the thread
            // pool invokes nothing.
            this.ElapsedHandler = null;
            if (this._timer != null)
            {
                this._timer.Dispose();
                this._timer = null;
            }
        }

        public void TimerStart()
        {
            this._timer.Change(this._dueTimeInMilliseconds, Timeout.Infinite);
        }

        public void TimerStop()
        {
            this._timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void OnElapsed(System.Object sender)
        {
            this.ElapsedHandler?.Invoke();
        }
    }
}
