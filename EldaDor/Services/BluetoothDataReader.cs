/*
 * Reads logger data from a list of job items one device at a time, while a progress popup shows
 * which sensor is being read. StartReadFrom opens the popup and starts the first job, and each job
 * gets its own CommonGattRxTx and cancellation source. The job's success or failure handler stores
 * the outcome on the current JobItem and calls NextJobItem. NextJobItem either tears the job down
 * and starts the next one or, after the last job or a cancellation, closes the popup and raises
 * ReadFinished with all items. _jobIndex is the cursor every handler shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataModel.Ble;
using EldaDor.Interfaces;
using EldaDor.Pages.Popup;
using Logging;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EldaDor.Services
{
    internal class BluetoothDataReader
    {
        public event Action<List<JobItem>> ReadFinished;

        private CancellationTokenSource _transmitCancellationTokenSource;
        private CommonGattRxTx _bluetoothGattRxTx;
        private ProgressPopupPage _progressPopupPage;
        private ITextBuilder _textBuilder;

        /// <summary>
        /// Results are written into these array elements, and the whole array is what ReadFinished
        /// delivers.
        /// </summary>
        private JobItem[] _jobItemArray;
        private int _jobIndex;

        /// <summary>
        /// Start read logger data for jobs in Ble Login
        /// </summary>
        public async void StartReadFrom(IEnumerable<JobItem> jobItems, ITextBuilder textBuilder)
        {
            this._jobItemArray = jobItems.ToArray();
            this._jobIndex = 0;
            this._textBuilder = textBuilder;

            // The popup is pushed and awaited before the first job starts, so progress updates
            // have a page to reach.
            await this.OpenProgressPopup(this._jobItemArray.Length);
            this.StartReadJob(this._jobIndex);
        }

        /// <summary>
        /// Read logger data was successful.
        /// Go to the next job item.
        /// </summary>
        private async void BleGattRxTxOnGattRxTxSuccess(byte[] payloadBytes)
        {
            this.LogInfo(
                $"BleGattRxTxOnReadDataSuccess([{this._jobIndex + 1}/{this._jobItemArray.Length}] SensorID='{this._jobItemArray[this._jobIndex].SensorId}')");
            this._jobItemArray[this._jobIndex].GattRxTxReadResult = GattRxTxReadResult.Successful;
            this._jobItemArray[this._jobIndex].PayloadBytes = payloadBytes;

            // Clear flags is written on the same channel before moving on, because NextJobItem
            // tears that channel down.
            await this._bluetoothGattRxTx.WriteClearFlagsAsync();

            this.NextJobItem();
        }

        /// <summary>
        /// Read logger data failed.
        /// Go to the next job item.
        /// </summary>
        private void BleGattRxTxOnGattRxTxFailure(GattRxTxReadResult result)
        {
            this.LogInfo(
                $"BleGattRxTxOnReadDataFailure([{this._jobIndex + 1}/{this._jobItemArray.Length}] SensorID='{this._jobItemArray[this._jobIndex].SensorId}') => {result}");
            this._jobItemArray[this._jobIndex].GattRxTxReadResult = result;
            // The payload is cleared so a failed item carries no bytes.
            this._jobItemArray[this._jobIndex].PayloadBytes = null;

            this.NextJobItem();
        }

        private void NextJobItem()
        {
            // The cancellation check must run before FinishReadJob, which disposes and nulls the
            // source. Example with three items: after index 0 and 1 a new job starts; after index
            // 2, or once cancellation was requested, reading stops and items not reached keep
            // whatever result they already had.
            if (this._jobIndex < this._jobItemArray.Length - 1 &&
                this._transmitCancellationTokenSource.IsCancellationRequested == false)
            {
                //read logger data for the next job item
                this.FinishReadJob();
                this._jobIndex++;
                this.StartReadJob(this._jobIndex);
            }
            else
            {
                this.FinishReadJob();
                this.CloseProgressPopup();

                //Read operation is finished => send job items with received logger data
                this.ReadFinished?.Invoke(this._jobItemArray.ToList());
            }
        }

        private void StartReadJob(int jobIndex)
        {
            this.LogInfo(
                $"StartReadJob([{jobIndex + 1}/{this._jobItemArray.Length}] SensorID='{this._jobItemArray[jobIndex].SensorId}')");
            // Each job builds a new channel and timeout for that item's Device; nothing is reused
            // between sensors.
            var bluetoothGattRxTx = new CommonGattRxTx(new BluetoothGattRxTx(this._jobItemArray[jobIndex].Device), new BleGattRxTxTimeout());
            MonitorClassMemoryUsage(new WeakReference(bluetoothGattRxTx, trackResurrection: true));
            this._bluetoothGattRxTx = bluetoothGattRxTx;
            this._bluetoothGattRxTx.ActivityIndicator += this.BleGattRxTxActivityIndicator;
            this._bluetoothGattRxTx.GattRxTxFailure += this.BleGattRxTxOnGattRxTxFailure;
            this._bluetoothGattRxTx.GattRxTxSuccess += this.BleGattRxTxOnGattRxTxSuccess;
            this._transmitCancellationTokenSource = new CancellationTokenSource();

            // The popup shows a 1-based position, so index 0 appears as sensor 1.
            this.ProgressPopupSetSensor(jobIndex + 1, this._jobItemArray[jobIndex].SensorId);
            this._bluetoothGattRxTx.ReadDataStart(this._transmitCancellationTokenSource);
            this.LogInfo(
                $"StartReadJob([{jobIndex + 1}/{this._jobItemArray.Length}] SensorID='{this._jobItemArray[jobIndex].SensorId}')");
        }

        private void FinishReadJob()
        {
            this.LogInfo(
                $"FinishReadJob([{this._jobIndex + 1}/{this._jobItemArray.Length}] SensorID='{this._jobItemArray[this._jobIndex].SensorId}')");
            // A cancel stops the loop only if it reaches the running job's source, because
            // NextJobItem checks that source before this method disposes it.
            this._transmitCancellationTokenSource?.Dispose();
            this._transmitCancellationTokenSource = null;

            this._bluetoothGattRxTx.GattRxTxFailure -= this.BleGattRxTxOnGattRxTxFailure;
            this._bluetoothGattRxTx.GattRxTxSuccess -= this.BleGattRxTxOnGattRxTxSuccess;
            this._bluetoothGattRxTx.ActivityIndicator -= this.BleGattRxTxActivityIndicator;
            this._bluetoothGattRxTx.Teardown();
            this._bluetoothGattRxTx = null;
        }

        /// <summary>
        /// Cancel read jobs
        /// </summary>
        public void CancelRead()
        {
            this.LogInfo($"CancelRead()");
            // Only signals the running job's token; the loop ends once that job's success or
            // failure handler reaches NextJobItem.
            this._transmitCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Popup will close
        /// </summary>
        private void OnProgressPopupPageClose()
        {
            this.LogInfo($"OnProgressPopupPageClose()");
            // Closing the popup acts like CancelRead, after showing the canceled message.
            this._progressPopupPage.Message = Language.Strings.BleTransmissionIsCanceled;
            this._transmitCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Receiving progress of read logger data action
        /// </summary>
        private void BleGattRxTxActivityIndicator(GattRxTxState gattRxTxState, double progress)
        {
            // Progress may arrive off the UI thread, so updates are marshalled to the main thread
            // and skipped once the popup is gone or the current job is canceled.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this._progressPopupPage == null)
                {
                    return;
                }

                if (this._transmitCancellationTokenSource != null && this._transmitCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this._progressPopupPage.Message = this._textBuilder.GattRxTxStateToString(gattRxTxState);
                this._progressPopupPage.Progress = progress;
            });
        }

        /// <summary>
        /// The logger data of the next job item will be read.
        /// Activate the associated sensor ID.
        /// </summary>
        private void ProgressPopupSetSensor(int sensorReadIndex, string sensorId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this._progressPopupPage == null)
                {
                    return;
                }

                if (this._transmitCancellationTokenSource != null && this._transmitCancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                this._progressPopupPage.SensorId = sensorId;
                this._progressPopupPage.SensorReadIndex = sensorReadIndex;
                // Message and progress are reset so the previous sensor's final state is not shown
                // for the new one.
                this._progressPopupPage.Message = string.Empty;
                this._progressPopupPage.Progress = 0;
            });
        }

        private async System.Threading.Tasks.Task OpenProgressPopup(int sensorReadCount)
        {
            var progressPopupPage = new ProgressPopupPage(sensorReadCount);
            this._progressPopupPage = progressPopupPage;
            this._progressPopupPage.PopupPageClose += this.OnProgressPopupPageClose;
            // The screen stays on for the whole read; CloseProgressPopup turns this off again.
            DeviceDisplay.KeepScreenOn = true;
            await PopupNavigation.Instance.PushAsync(this._progressPopupPage);
            MonitorClassMemoryUsage(new WeakReference(progressPopupPage, trackResurrection: true));
        }

        private void CloseProgressPopup()
        {
            // Runs on the main thread because it touches the popup and navigation. The handler is
            // detached and the page reference cleared before popping, so the null checks in the
            // other UI callbacks skip any later updates.
            Device.BeginInvokeOnMainThread(async () =>
            {
                DeviceDisplay.KeepScreenOn = false;
                this._progressPopupPage.PopupPageClose -= this.OnProgressPopupPageClose;
                this._progressPopupPage = null;
                // Pops only when the popup stack is non-empty.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync();
                }
            });
        }

        /// <summary>
        /// Hands a weak reference, with resurrection tracking, to the App's memory-usage monitor;
        /// skipped when the current application is not App.
        /// </summary>
        private static void MonitorClassMemoryUsage(WeakReference weakReference)
        {
            (Xamarin.Forms.Application.Current as App)?.MonitorClassMemoryUsage(weakReference);
        }
    }
}
