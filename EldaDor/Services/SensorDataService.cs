/*
 * Stores sensor readings through IDataService, opens the matching app pages on the main thread and
 * decides whether a sensor must be read again. Readings in delivery condition are never stored;
 * they only open the sensor details page with a battery status.
 */
using DataModel.Extension;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Pages;
using Microsoft.Extensions.DependencyInjection;
using System;
using Language;
using Logging;
using Xamarin.Forms;

namespace EldaDor.Services
{
    public class SensorDataService : ISensorDataService
    {
        private const int ReadDataRequiredTimespanInMinutes = 60;
        private readonly IDataService _dataService;

        public SensorDataService(IDataService dataService)
        {
            _dataService = dataService;
        }

        public void ShowHistoryList()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                App.GetService<AppShellViewModel>().OpenHistoryList();
            });
        }

        public void SaveGlogSensorData(GlogSensorModel glogSensorData, byte[] ndefPayload)
        {
            // Readings in delivery condition are skipped without any message.
            if (glogSensorData.IsInDeliveryCondition)
                return;

            _dataService.InsertOrUpdateRecord(glogSensorData, ndefPayload);
        }

        public void SaveAndShowGlogSensorData(GlogSensorModel glogSensorData, byte[] ndefPayload)
        {
            // The whole body, including the database write, is queued to the main thread, so it
            // may run after this method returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (glogSensorData.IsInDeliveryCondition)
                {
                    this.LogInfo("HandleNewGlogSensorData() => Show item in delivery condition [SensorId:" +
                               glogSensorData.SensorId + "]...");
                    var batteryState = App.GetService<ITextBuilder>().BatteryStatus(glogSensorData.UsedCapacity);
                    App.GetService<AppShellViewModel>().OpenSensorDetailsPage(glogSensorData.SensorId, batteryState);
                    return;
                }

                this.LogInfo("HandleNewGlogSensorData() => Add or update and show item '" +
                           glogSensorData.ShipmentText + "' [GuidD:" + glogSensorData.GuidD + "]...");

                // InsertOrUpdateRecord returns the stored history item, and its fields, not the
                // raw reading's, choose the details page.
                var historyItem = _dataService.InsertOrUpdateRecord(glogSensorData, ndefPayload);
                App.GetService<AppShellViewModel>().OpenSensorDetailsPage(historyItem.SensorType, historyItem.GuidD,
                    historyItem.EnteredPin, historyItem.WithCloudConnection(),
                    historyItem.IsUploaded, historyItem.LocationAddress);
            });
        }

        /// <summary>
        /// An empty, non-null last-read timestamp means the sensor was never read; a null one falls
        /// through to the local record. Example: local data 75 minutes old gives true, 30 minutes
        /// gives false, and exactly 60 gives false because the comparison is strict.
        /// </summary>
        public bool IsReadDataRequired(string sensorId, DateTime? lastReadUtcTimestamp)
        {
            if (lastReadUtcTimestamp != null && ((DateTime)lastReadUtcTimestamp).IsEmpty())
            {
                this.LogInfo($"IsReadDataRequired({sensorId}) -> never read out");
                return true;
            }

            // A sensor with no stored record also needs a read.
            var historyRecord = _dataService.FindRecord(sensorId);
            if (historyRecord == null)
            {
                this.LogInfo($"IsReadDataRequired({sensorId}) -> no local data yet");
                return true;
            }

            var timespanSinceLastRead = DateTime.UtcNow - historyRecord.ReadUtcTimestamp;
            this.LogInfo($"IsReadDataRequired({sensorId}) -> local data {(int)timespanSinceLastRead.TotalMinutes} minutes old");

            // When local data is older than 60 minutes: read data
            return timespanSinceLastRead > TimeSpan.FromMinutes(ReadDataRequiredTimespanInMinutes);
        }
    }
}
