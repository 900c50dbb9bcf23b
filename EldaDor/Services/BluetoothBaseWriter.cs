/*
 * Runs one BLE write job against a single device. Start builds a fresh CommonGattRxTx with its own
 * timeout, subscribes to its events, creates a cancellation source, and then hands control to the
 * subclass through StartActivity. The subclass's success handler, or any failure, ends in
 * FinishWriteJob, which detaches everything, tears the channel down and raises ActivityFinished
 * with the result.
 */
using System;
using System.Threading;
using DataModel.Ble;
using Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace EldaDor.Services
{
    internal abstract class BluetoothBaseWriter : IBluetoothBaseWriter
    {
        public event Action<GattRxTxState, double> ActivityIndicator;
        public event Action<GattRxTxWriteResult> ActivityFinished;

        /// <summary>
        /// Created in Start and disposed in FinishWriteJob; Cancel only signals it, so cancellation
        /// acts through whatever code observes the token.
        /// </summary>
        protected CancellationTokenSource TransmitCancellationTokenSource;
        protected CommonGattRxTx BluetoothGattRxTx;
        private readonly IDevice _device;
        private readonly string _sensorId;

        protected BluetoothBaseWriter(IDevice device, string sensorId)
        {
            this._device = device;
            this._sensorId = sensorId;
        }

        /// <summary>
        /// Start job item write logger data
        /// </summary>
        public void Start()
        {
            this.LogInfo($"Start(): SensorID='{this._sensorId}'");

            var bluetoothGattRxTx = new CommonGattRxTx(new BluetoothGattRxTx(this._device), new BleGattRxTxTimeout());
            // The channel is handed over as a weak reference, with resurrection tracking, to the
            // App's memory-usage monitor; this is skipped when the current application is not App.
            MonitorClassMemoryUsage(new WeakReference(bluetoothGattRxTx, trackResurrection: true));
            this.BluetoothGattRxTx = bluetoothGattRxTx;
            this.BluetoothGattRxTx.ActivityIndicator += this.BleGattRxTxActivityIndicator;
            this.BluetoothGattRxTx.GattRxTxFailure += this.BleGattRxTxOnFailure;
            this.BluetoothGattRxTx.GattRxTxSuccess += this.BleGattRxTxOnSuccess;
            this.TransmitCancellationTokenSource = new CancellationTokenSource();

            // Must come last, because the subclass relies on BluetoothGattRxTx and
            // TransmitCancellationTokenSource, which are set above.
            this.StartActivity();
        }

        /// <summary>
        /// Cancel write logger data
        /// </summary>
        public void Cancel()
        {
            this.LogInfo($"CancelWrite()");
            this.TransmitCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Reading logger data failed
        /// </summary>
        private void BleGattRxTxOnFailure(GattRxTxReadResult gattRxTxReadResult)
        {
            // Every read failure is reported as TransmitTimeout, whatever result value arrives.
            this.FinishWriteJob(GattRxTxWriteResult.TransmitTimeout);
        }

        /// <summary>
        /// Get called when job item logger data write operations is finish.
        /// </summary>
        protected void FinishWriteJob(GattRxTxWriteResult gattRxTxWriteResult)
        {
            this.LogInfo($"FinishWriteJob({gattRxTxWriteResult})");

            this.TransmitCancellationTokenSource?.Dispose();
            this.TransmitCancellationTokenSource = null;

            // Unsubscribing before Teardown keeps late events from the torn-down channel away from
            // this writer; FinishWriteJob must run at most once per Start, since it leaves
            // BluetoothGattRxTx null.
            this.BluetoothGattRxTx.GattRxTxFailure -= this.BleGattRxTxOnFailure;
            this.BluetoothGattRxTx.GattRxTxSuccess -= this.BleGattRxTxOnSuccess;
            this.BluetoothGattRxTx.ActivityIndicator -= this.BleGattRxTxActivityIndicator;
            this.BluetoothGattRxTx.Teardown();
            this.BluetoothGattRxTx = null;

            // Raised last, so a handler that calls Start again finds the previous job fully torn
            // down.
            this.ActivityFinished?.Invoke(gattRxTxWriteResult);
        }

        /// <summary>
        /// Receiving progress of write logger data action
        /// </summary>
        private void BleGattRxTxActivityIndicator(GattRxTxState gattRxTxState, double progress)
        {
            this.LogTrace($"BleGattRxTxActivityIndicator({gattRxTxState}, {progress:N2})");
            this.ActivityIndicator?.Invoke(gattRxTxState, progress);
        }

        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Xamarin.Forms.Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }

        protected abstract void StartActivity();
        protected abstract void BleGattRxTxOnSuccess(byte[] readPayloadBytes);

    }
}
