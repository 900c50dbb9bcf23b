using System;
using DataModel;
using DataModel.Ble;
using DataModel.Json;
using EldaDor.Interfaces;
using EldaDor.Models;
using Logging;
using Plugin.BLE.Abstractions.Contracts;

namespace EldaDor.Services
{
    /// <summary>
    /// Writes configuration to a sensor, but only after reading it back and confirming it is still
    /// in delivery condition.
    /// </summary>
    internal class BluetoothDataWriter : BluetoothBaseWriter
    {

        private readonly SensorType _sensorType;
        private readonly ISensorData _sensorData;

        public BluetoothDataWriter(IDevice device, string sensorId, SensorType sensorType, ISensorData sensorData) : base(device, sensorId)
        {
            this._sensorType = sensorType;
            this._sensorData = sensorData;
        }

        protected override void StartActivity()
        {
            this.BluetoothGattRxTx.WriteConfigurationStart(this.TransmitCancellationTokenSource);
        }

        /// <summary>
        /// Get called when the sensor data was read successfully before the write operation.
        /// </summary>
        protected override async void BleGattRxTxOnSuccess(byte[] readPayloadBytes)
        {
            var sensorModel = new GlogSensorModel(this._sensorType, readPayloadBytes, true);
            // A sensor already configured is never overwritten; the job ends as NotInDeliveryCondition
            // without writing.
            if (sensorModel.IsInDeliveryCondition == false)
            {
                this.FinishWriteJob(GattRxTxWriteResult.NotInDeliveryCondition);
                return;
            }

            //Write sensor data
            GattRxTxWriteResult writeResult;
            try
            {
                this._sensorData.SetCurrentTimeIfNecessary();
                var result = await this.BluetoothGattRxTx.WriteConfigurationPayloadAsync(this._sensorData);
                // Usage is recorded only when the write succeeded, so failed attempts leave no
                // database entry.
                if (result)
                {
                    //Add usage data to the database
                    App.GetService<IDataService>().InsertUsage(this._sensorType, this._sensorData);
                }

                writeResult = result ? GattRxTxWriteResult.Success : GattRxTxWriteResult.WriteProfile;
            }
            catch (Exception exception)
            {
                // A dropped connection or a database error still ends the job, with UnknownError.
                this.LogError(exception);
                writeResult = GattRxTxWriteResult.UnknownError;
            }

            this.FinishWriteJob(writeResult);
        }

    }
}
