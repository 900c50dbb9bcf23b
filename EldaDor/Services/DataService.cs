/*
 * Sits between the view models and the stored history and usage items. It reads, deletes and
 * inserts history records, builds their export files and e-mail bodies, and inserts usage records.
 * Each insert hands the record's GuidD to a background task. If the OEM helper allows geolocation
 * and permission is granted, that task asks the geolocation service for the current position. It
 * then either stores the position on the same items or resets their searching state. The selected
 * record is held here, and every assignment, even of the same value, raises
 * SelectedHistoryRecordVmChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DataModel;
using DataModel.Json;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.ViewModels.Items;
using Logging;

namespace EldaDor.Services
{
    /// <summary>
    /// The app's access to the stored readings and usages: records, their files, the e-mail
    /// texts, and the geo lookup that follows each insert.
    /// </summary>
    public class DataService : IDataService
    {
        private readonly IHistoryItems _historyItems;
        private readonly IUsageItems _usageItems;
        private readonly IGeoLocationService _geoLocationService;
        private readonly IOemHelper _oemHelper;
        private HistoryRecordViewModel _selectedHistoryRecordVm;

        public DataService(IHistoryItems historyItems, IUsageItems usageItems, IGeoLocationService geoLocationService, IOemHelper oemHelper)
        {
            _historyItems = historyItems;
            _usageItems = usageItems;
            _geoLocationService = geoLocationService;
            _oemHelper = oemHelper;
        }

        public event SelectedHistoryRecordVmChangedDelegate SelectedHistoryRecordVmChanged;

        public HistoryRecordViewModel SelectedHistoryRecordVm
        {
            get => _selectedHistoryRecordVm;
            set
            {
                _selectedHistoryRecordVm = value;
                SelectedHistoryRecordVmChanged?.Invoke();
            }
        }

        public ObservableCollection<HistoryRecordViewModel> HistoryRecordVms => _historyItems.HistoryRecordVms;

        public void DeleteRecord(HistoryRecordViewModel historyRecordVm)
        {
            _historyItems.Delete(historyRecordVm);
        }

        /// <summary>
        /// The newest record of the sensor, or null.
        /// </summary>
        public HistoryRecordViewModel FindRecord(string sensorId)
        {
            // ToList copies the collection before filtering. Among records of the same sensor the
            // latest ReadUtcTimestamp wins, and a sensorId with no records gives null.
            return HistoryRecordVms.ToList().Where(record => record.SensorId == sensorId)
                                   .OrderByDescending(record => record.ReadUtcTimestamp).FirstOrDefault();
        }

        /// <summary>
        /// The stored reading re-parsed, or null when the record has no readable payload (the demo
        /// records of a new install have none).
        /// </summary>
        public GlogSensorModel GetRecordGlogSensorModel(SensorType sensorType, string guidD)
        {
            // The stored bytes are found by GuidD; whether the model could parse them is judged
            // only by SensorData being set.
            var glogSensorModel = new GlogSensorModel(sensorType, _historyItems.GetPayload(guidD));
            return glogSensorModel.SensorData == null ? null : glogSensorModel;
        }

        public string BuildRecordGlogFile(SensorType sensorType, string guidD)
        {
            return _historyItems.BuildGlogFile(sensorType, guidD);
        }

        public string BuildRecordSummaryFile(IEnumerable<KeyValuePair<string, string>> items, string guidD)
        {
            // Each pair becomes one line of the form "Key: Value", e.g. the key Temperature with
            // the value 21 °C gives "Temperature: 21 °C".
            return _historyItems.BuildGlogSummaryFile(items.Select(item => $"{item.Key}: {item.Value}").ToArray(), guidD);
        }

        /// <summary>
        /// Stores the reading (a record read before keeps its entered PIN) and starts the geo
        /// lookup for it.
        /// </summary>
        public HistoryRecord InsertOrUpdateRecord(GlogSensorModel glogSensorData, byte[] ndefPayload)
        {
            // The timestamp is the moment of storing, and a missing DisplayPin or CloudCustomerId
            // is stored as an empty string. EnteredPin is copied from an existing record with the
            // same GuidD, so reading a sensor again keeps the PIN entered before; a new GuidD gets
            // an empty string.
            var historyRecord = new HistoryRecord
            {
                GuidD = glogSensorData.GuidD,
                SensorId = glogSensorData.SensorId,
                SensorType = glogSensorData.SensorType,
                Shipment = glogSensorData.ShipmentText,
                ReadUtcTimestamp = DateTime.UtcNow,
                HasShockEvents = glogSensorData.HasShockEvents,
                HasTemperatureEvents = glogSensorData.HasTemperatureEvents,
                HasHumidityEvents = glogSensorData.HasHumidityEvents,
                HasShockDetails = glogSensorData.HasShockEventDetails,
                DisplayPin = glogSensorData.DisplayPin ?? string.Empty,
                CloudCustomerId = glogSensorData.CloudCustomerId ?? string.Empty,
                EnteredPin = HistoryRecordVms.ToList().FirstOrDefault(record => record.GuidD == glogSensorData.GuidD)?.EnteredPin ?? string.Empty
            };

            var historyRecordVm = _historyItems.InsertOrUpdate(ndefPayload, historyRecord);
            // A null view model from InsertOrUpdate skips the search flag and the geo lookup; the
            // HistoryRecord built above is returned either way.
            if (historyRecordVm != null)
            {
                // The record shows a search in progress only when geolocation is supported; the
                // background task later either stores a location or calls
                // ResetSearchingGeolocation.
                historyRecordVm.IsSearchingGeolocation = _oemHelper.IsGeoLocationSupported;
                // The cast gives null when the history items do not implement IGeoLocationItems,
                // and StartGeoLocationSearch then returns without searching.
                StartGeoLocationSearch(_historyItems as IGeoLocationItems, historyRecord.GuidD);
            }

            return historyRecord;
        }

        public void SetRecordEnteredPin(string guidD, string enteredPin)
        {
            _historyItems.SetEnteredPin(guidD, enteredPin);
        }

        public string BuildRecordPlainEmailBody(IEnumerable<KeyValuePair<string, string>> items)
        {
            var body = new StringBuilder();
            // The layout is the OEM message, a blank line, one "Key: Value" line per item, a blank
            // line, then the OEM footer.
            body.AppendLine(_oemHelper.PlainEmailMessage).AppendLine();
            foreach (var item in items)
            {
                body.AppendLine($"{item.Key}: {item.Value}");
            }

            return body.AppendLine().AppendLine(_oemHelper.PlainEmailFooter).ToString();
        }

        public string BuildRecordHtmlEmailBody(IEnumerable<KeyValuePair<string, string>> items)
        {
            var body = new StringBuilder();
            body.Append(_oemHelper.HtmlEmailMessage).Append("<table>");
            foreach (var item in items)
            {
                // Keys and values are HTML-encoded, so characters such as < or & in sensor text
                // cannot break the table markup; the OEM message and footer are appended as they
                // are.
                body.Append($"<tr><td>{WebUtility.HtmlEncode(item.Key)}</td><td>{WebUtility.HtmlEncode(item.Value)}</td></tr>");
            }

            return body.Append("</table>").Append(_oemHelper.HtmlEmailFooter).ToString();
        }

        /// <summary>
        /// Stores what was written to a sensor for the cloud and starts the geo lookup for it.
        /// </summary>
        public void InsertUsage(SensorType sensorType, ISensorData sensorData)
        {
            // The model is built from the written data to obtain its GuidD, NDEF payload bytes and
            // cloud id; the payload is kept as Base64 text in the usage record.
            var glogSensorModel = new GlogSensorModel(sensorData);
            var usageRecord = new UsageRecord
            {
                GuidD = glogSensorModel.GuidD,
                WriteUtcTimestamp = DateTime.UtcNow,
                SensorType = sensorType,
                Base64Payload = Convert.ToBase64String(glogSensorModel.NdefPayloadBytes),
                CloudCustomerId = glogSensorModel.CloudCustomerId ?? string.Empty
            };

            _usageItems.InsertOrUpdate(usageRecord);
            StartGeoLocationSearch(_usageItems as IGeoLocationItems, usageRecord.GuidD);
        }

        /// <summary>
        /// Runs in the background: a found location goes to the items, otherwise their search is
        /// reset.
        /// </summary>
        private void StartGeoLocationSearch(IGeoLocationItems geoLocationItems, string guidD)
        {
            // The item methods take a list of GuidDs, so the single id is wrapped in one.
            var guidDs = new List<string> { guidD };
            if (geoLocationItems == null)
            {
                return;
            }

            // Task.Run is not awaited, so the insert returns at once, and exceptions inside are
            // only logged.
            Task.Run(async () =>
            {
                try
                {
                    // Permission is asked only when the OEM build supports geolocation; if either
                    // check fails, geoLocation stays null and the search is reset below.
                    var geoLocation = _oemHelper.IsGeoLocationSupported && await _geoLocationService.CheckPermissionsAsync()
                        ? await _geoLocationService.GetCurrentAsync(false)
                        : null;

                    if (geoLocation != null)
                    {
                        geoLocationItems.UpdateGeoLocation(geoLocation, guidDs);
                        return;
                    }
                }
                catch (Exception e)
                {
                    this.LogError(e);
                }

                // Reached after a null location or a caught exception, so the searching state is
                // cleared whenever no location was stored.
                geoLocationItems.ResetSearchingGeolocation(guidDs);
            });
        }
    }
}
