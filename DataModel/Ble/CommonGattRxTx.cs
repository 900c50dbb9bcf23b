/*
 * Drives command exchanges with a sensor over an IGattRxTxTransport and reports the outcome
 * through three events. Start connects and runs the first exchange on a worker task.
 * WriteConfigurationPayloadAsync and WriteClearFlagsAsync run further exchanges on the same
 * connection and reuse the cancellation token that Start stored. Each connect or exchange is a
 * step with a linked cancellation source and a timer from IBleGattRxTxTimeout; the timer or the
 * caller can cancel it, and EndStep maps the result. Notifications reach OnDataReceived, which
 * fills _data under _sync and completes the pending exchange; Teardown comes last because it
 * unsubscribes and disconnects.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataModel.Json;

namespace DataModel.Ble
{
    /// <summary>
    /// The app side of the sensor exchange. The app writes a command to the command
    /// characteristic; the sensor answers on the response characteristic with a notification
    /// [command, status], for CommandReadData [command, status, length (4, little-endian)] and then
    /// the data in notifications of up to ChunkSize bytes. CommandWriteConfiguration is written as
    /// [command, length (4)] followed by the data in writes of up to ChunkSize bytes; the sensor
    /// answers once all of it has arrived. Every outcome ends in GattRxTxSuccess or
    /// GattRxTxFailure; the connection stays open until Teardown.
    /// </summary>
    public class CommonGattRxTx
    {
        public static readonly Guid ServiceId = new Guid("5158f56d-e250-4018-b328-e6b2e32a0001");
        public static readonly Guid CommandCharacteristicId = new Guid("5158f56d-e250-4018-b328-e6b2e32a0002");
        public static readonly Guid ResponseCharacteristicId = new Guid("5158f56d-e250-4018-b328-e6b2e32a0003");
        public const byte CommandReadData = 0x01;
        public const byte CommandWriteConfiguration = 0x02;
        public const byte CommandFactoryReset = 0x03;
        public const byte CommandClearFlags = 0x04;
        public const byte StatusOk = 0x00;
        public const int ChunkSize = 20;
        public const int ConnectTimeoutInMilliseconds = 10000;
        public const int ResponseTimeoutInMilliseconds = 5000;

        public event Action<GattRxTxState, double> ActivityIndicator;
        public event Action<GattRxTxReadResult> GattRxTxFailure;
        public event Action<byte[]> GattRxTxSuccess;

        private readonly IGattRxTxTransport _transport;
        private readonly IBleGattRxTxTimeout _timeout;
        /// <summary>
        /// Guards _step, _timedOut, _response, _command, _data and _dataCount, which are shared
        /// with OnDataReceived, OnTimeout, Rearm and Teardown.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Set by Start and linked into every step, so cancelling the caller's source ends
        /// whichever step is running; EndStep checks it to report CancellationRequested.
        /// </summary>
        private CancellationToken _cancellationToken;
        /// <summary>
        /// The linked source of the running step; it is null between steps, and Rearm and Teardown
        /// use that to tell whether a step is running.
        /// </summary>
        private CancellationTokenSource _step;
        /// <summary>
        /// Set by OnTimeout so that EndStep can tell a timer cancel from a caller cancel.
        /// </summary>
        private bool _timedOut;
        /// <summary>
        /// The answer the running exchange awaits; it is null outside an exchange, so stray
        /// notifications are dropped.
        /// </summary>
        private TaskCompletionSource<bool> _response;
        private byte _command;
        /// <summary>
        /// Null until the status notification of the current exchange is accepted, then sized to
        /// the announced length (0 for commands other than a read), with _dataCount counting the
        /// bytes filled.
        /// </summary>
        private byte[] _data;
        private int _dataCount;

        public CommonGattRxTx(IGattRxTxTransport transport, IBleGattRxTxTimeout timeout)
        {
            _transport = transport;
            _timeout = timeout;
            _transport.DataReceived += OnDataReceived;
        }

        public void ReadDataStart(CancellationTokenSource cancellationTokenSource)
        {
            // With lastStep true, a successful read raises the Disconnecting indication and
            // GattRxTxSuccess gets the bytes read.
            Start(cancellationTokenSource, CommandReadData, GattRxTxState.Reading, true);
        }

        /// <summary>
        /// Reads the sensor data first, so the caller can check the delivery condition before
        /// WriteConfigurationPayloadAsync.
        /// </summary>
        public void WriteConfigurationStart(CancellationTokenSource cancellationTokenSource)
        {
            // With lastStep false the Disconnecting indication is left out, because
            // WriteConfigurationPayloadAsync still follows on this connection.
            Start(cancellationTokenSource, CommandReadData, GattRxTxState.Reading, false);
        }

        public void WriteFactoryResetStart(CancellationTokenSource cancellationTokenSource)
        {
            // A reset carries no data, so on success GattRxTxSuccess gets an empty array.
            Start(cancellationTokenSource, CommandFactoryReset, GattRxTxState.Writing, true);
        }

        public async Task<bool> WriteConfigurationPayloadAsync(ISensorData sensorData)
        {
            var payload = SensorDataPayload.GetConfigurationPayloadBytes(sensorData);
            // Sends [CommandWriteConfiguration, length] and then the payload in chunks; Successful
            // needs the sensor's [command, StatusOk] answer after the last chunk.
            var result = await ExchangeAsync(CommandWriteConfiguration, payload, GattRxTxState.Writing);
            if (result == GattRxTxReadResult.Successful)
            {
                ActivityIndicator?.Invoke(GattRxTxState.Disconnecting, 1.0);
            }
            return result == GattRxTxReadResult.Successful;
        }

        public Task WriteClearFlagsAsync()
        {
            // With no data and no state, this exchange raises no ActivityIndicator events at all;
            // it only awaits the [CommandClearFlags, StatusOk] answer.
            return ExchangeAsync(CommandClearFlags, null, null);
        }

        /// <summary>
        /// Ends a pending step and releases the connection.
        /// </summary>
        public void Teardown()
        {
            // Unsubscribing first means a notification that arrives during the disconnect no
            // longer reaches OnDataReceived.
            _transport.DataReceived -= OnDataReceived;
            lock (_sync)
            {
                // Cancelling the running step completes its pending answer with false, so an
                // awaiting exchange or connect returns without waiting for the timer.
                _step?.Cancel();
            }
            // The disconnect task is discarded, so Teardown returns without waiting for it.
            _ = _transport.DisconnectAsync();
        }

        private void Start(CancellationTokenSource cancellationTokenSource, byte command, GattRxTxState state, bool lastStep)
        {
            // Kept for this step and every later one, including the steps that
            // WriteConfigurationPayloadAsync and WriteClearFlagsAsync start.
            _cancellationToken = cancellationTokenSource.Token;
            // Runs apart from the caller, so no event is raised before the Start call returns.
            Task.Run(async () =>
            {
                // The exchange runs only after a successful connect; a failure in either goes
                // straight to GattRxTxFailure with EndStep's mapped result.
                var result = await ConnectAsync();
                if (result == GattRxTxReadResult.Successful)
                {
                    result = await ExchangeAsync(command, null, state);
                }
                if (result != GattRxTxReadResult.Successful)
                {
                    GattRxTxFailure?.Invoke(result);
                    return;
                }
                if (lastStep)
                {
                    ActivityIndicator?.Invoke(GattRxTxState.Disconnecting, 1.0);
                }
                // _data holds what the exchange collected: the bytes read for CommandReadData, an
                // empty array for other commands.
                GattRxTxSuccess?.Invoke(_data);
            });
        }

        private async Task<GattRxTxReadResult> ConnectAsync()
        {
            ActivityIndicator?.Invoke(GattRxTxState.Connecting, 0.0);
            // The connect gets its own timer of ConnectTimeoutInMilliseconds; when it fires, the
            // token passed to the transport is cancelled.
            var token = BeginStep(ConnectTimeoutInMilliseconds);
            GattRxTxReadResult result;
            try
            {
                result = await _transport.ConnectAsync(ServiceId, CommandCharacteristicId, ResponseCharacteristicId, token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation by the timer or by the caller lands here; EndStep then chooses
                // between CancellationRequested and CannotConnectDevice.
                result = GattRxTxReadResult.CannotConnectDevice;
            }
            catch (Exception)
            {
                result = GattRxTxReadResult.UnknownError;
            }
            // Example: the timer fires after 10000 ms, the transport throws
            // OperationCanceledException, _timedOut is true and the caller's token is not
            // cancelled, so CannotConnectDevice is returned.
            return EndStep(result, GattRxTxReadResult.CannotConnectDevice);
        }

        /// <summary>
        /// Writes one command (with its data) and waits for the answer; a null state reports no
        /// progress.
        /// </summary>
        private async Task<GattRxTxReadResult> ExchangeAsync(byte command, byte[] data, GattRxTxState? state)
        {
            if (state.HasValue)
            {
                ActivityIndicator?.Invoke(state.Value, 0.0);
            }
            var token = BeginStep(ResponseTimeoutInMilliseconds);
            // RunContinuationsAsynchronously keeps the code after await response.Task from running
            // inside OnDataReceived while that method holds _sync.
            var response = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The fields are reset before the header is written, so the sensor's first
            // notification is already read as the answer to this command.
            lock (_sync)
            {
                _command = command;
                _data = null;
                _dataCount = 0;
                _response = response;
            }
            // Stays CanNotWriteData when the header write or any chunk write fails.
            var result = GattRxTxReadResult.CanNotWriteData;
            try
            {
                // A timer or caller cancel completes the answer with false, which ends the await
                // below with CanNotReadData before EndStep maps it.
                using (token.Register(() => response.TrySetResult(false)))
                {
                    // With data, the header is the command followed by the four bytes BitConverter
                    // gives for data.Length, e.g. [0x02, 0x2D, 0, 0, 0] for 45 bytes on a
                    // little-endian platform.
                    var header = data == null ? new[] { command } : new[] { command }.Concat(BitConverter.GetBytes(data.Length)).ToArray();
                    var written = !token.IsCancellationRequested && await _transport.WriteAsync(header);
                    // Example with 45 bytes and ChunkSize 20: writes of 20, 20 and 5 bytes at
                    // offsets 0, 20 and 40, with Writing progress 0.44, 0.89 and 1.0; the loop
                    // stops early on a failed write or a cancel.
                    for (var offset = 0; written && data != null && offset < data.Length && !token.IsCancellationRequested; offset += ChunkSize)
                    {
                        written = await _transport.WriteAsync(data.Skip(offset).Take(ChunkSize).ToArray());
                        // Each written chunk restarts the timer, so ResponseTimeoutInMilliseconds
                        // limits the gap between chunks, not the whole transfer.
                        Rearm();
                        ActivityIndicator?.Invoke(GattRxTxState.Writing, Math.Min(offset + ChunkSize, data.Length) / (double)data.Length);
                    }
                    if (written)
                    {
                        // True only when OnDataReceived saw the full answer; false comes from a
                        // bad status notification or a cancel.
                        result = await response.Task ? GattRxTxReadResult.Successful : GattRxTxReadResult.CanNotReadData;
                    }
                }
            }
            catch (Exception)
            {
                result = GattRxTxReadResult.UnknownError;
            }
            lock (_sync)
            {
                // Cleared so that OnDataReceived ignores notifications that arrive after this
                // exchange.
                _response = null;
            }
            // A timeout in an exchange becomes CanNotReadData.
            return EndStep(result, GattRxTxReadResult.CanNotReadData);
        }

        private void OnDataReceived(byte[] bytes)
        {
            double? progress = null;
            lock (_sync)
            {
                var response = _response;
                // Either nothing is pending, or the answer is already decided, for example after a
                // timeout or a bad status.
                if (response == null || response.Task.IsCompleted)
                {
                    return;
                }
                // Every notification of the pending exchange restarts the timer, just as each
                // written chunk does.
                Rearm();
                if (_data == null)
                {
                    // The answer: [command, status] and, for a read, the data length.
                    var isRead = _command == CommandReadData;
                    // A read answer needs 6 bytes to hold the length; any answer must echo the
                    // command and carry StatusOk, or the exchange fails.
                    if (bytes.Length < (isRead ? 6 : 2) || bytes[0] != _command || bytes[1] != StatusOk)
                    {
                        response.TrySetResult(false);
                        return;
                    }
                    // A negative announced length is clamped to 0. Example: [0x01, 0x00, 0x2C, 0,
                    // 0, 0] announces 44 bytes; for other commands the array is empty, so the
                    // check below completes the exchange at once.
                    _data = new byte[isRead ? Math.Max(0, BitConverter.ToInt32(bytes, 2)) : 0];
                }
                else
                {
                    // Bytes beyond the announced length are dropped. Example with 44 bytes:
                    // notifications of 20, 20 and 4 bytes give progress 0.45, 0.91 and 1.0.
                    var count = Math.Min(bytes.Length, _data.Length - _dataCount);
                    Array.Copy(bytes, 0, _data, _dataCount, count);
                    _dataCount += count;
                    progress = _dataCount / (double)_data.Length;
                }
                // Also true right after an answer that announces 0 bytes.
                if (_dataCount == _data.Length)
                {
                    response.TrySetResult(true);
                }
            }
            // Raised after the lock is released, so ActivityIndicator handlers never run while
            // _sync is held.
            if (progress.HasValue)
            {
                ActivityIndicator?.Invoke(GattRxTxState.Reading, progress.Value);
            }
        }

        private CancellationToken BeginStep(int timeoutInMilliseconds)
        {
            lock (_sync)
            {
                _timedOut = false;
                // Linked to the caller's token, so either the caller or OnTimeout can cancel this
                // step.
                _step = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken);
                // OnTimeout takes the same lock, so a timer that fires at once still finds this
                // step's source.
                _timeout.CreatedAndStartTimer(timeoutInMilliseconds, OnTimeout);
                return _step.Token;
            }
        }

        private GattRxTxReadResult EndStep(GattRxTxReadResult result, GattRxTxReadResult timeoutResult)
        {
            lock (_sync)
            {
                // Disposing under the lock means OnTimeout, Rearm and Teardown see null instead of
                // a disposed source.
                _step.Dispose();
                _step = null;
            }
            _timeout.StopAndDisposeTimer();
            // A success stands even if a cancel arrived after it.
            if (result == GattRxTxReadResult.Successful)
            {
                return result;
            }
            // A caller cancel takes priority over a timeout and over the step's own error code.
            if (_cancellationToken.IsCancellationRequested)
            {
                return GattRxTxReadResult.CancellationRequested;
            }
            return _timedOut ? timeoutResult : result;
        }

        /// <summary>
        /// Gives the running step its full time again after each chunk.
        /// </summary>
        private void Rearm()
        {
            lock (_sync)
            {
                if (_step != null)
                {
                    // Restarts the current timer with its full due time; between steps there is no
                    // timer to restart.
                    _timeout.TimerStart();
                }
            }
        }

        private void OnTimeout()
        {
            lock (_sync)
            {
                _timedOut = true;
                _step?.Cancel();
            }
        }
    }
}
