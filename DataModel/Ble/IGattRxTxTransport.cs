using System;
using System.Threading;
using System.Threading.Tasks;

namespace DataModel.Ble
{
    /// <summary>
    /// The radio link to one sensor: it carries bytes and knows nothing of their meaning.
    /// </summary>
    public interface IGattRxTxTransport
    {
        /// <summary>
        /// Raised with the value of every notification of the notify characteristic.
        /// </summary>
        event Action<byte[]> DataReceived;

        /// <summary>
        /// Connects, finds the service and both characteristics and starts notifications; returns
        /// Successful or the step that failed.
        /// </summary>
        Task<GattRxTxReadResult> ConnectAsync(Guid serviceId, Guid writeCharacteristicId, Guid notifyCharacteristicId, CancellationToken cancellationToken);

        /// <summary>
        /// Writes the bytes to the write characteristic (with response); false if that failed.
        /// </summary>
        Task<bool> WriteAsync(byte[] data);

        /// <summary>
        /// Stops notifications and disconnects; does nothing when not connected.
        /// </summary>
        Task DisconnectAsync();
    }
}
