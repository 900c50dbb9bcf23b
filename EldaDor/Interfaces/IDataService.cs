/*
 * Contract for the history store of sensor readings. It holds an observable list of record view
 * models and a selected record whose changes are announced by an event. It also turns a parsed
 * reading plus its raw NFC payload into a stored record, from which export files and email bodies
 * are later built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataModel;
using DataModel.Json;
using EldaDor.Models;
using EldaDor.ViewModels.Items;

namespace EldaDor.Interfaces
{
    public interface IDataService
    {
        event SelectedHistoryRecordVmChangedDelegate SelectedHistoryRecordVmChanged;
        HistoryRecordViewModel SelectedHistoryRecordVm { get; set; }
        ObservableCollection<HistoryRecordViewModel> HistoryRecordVms { get; }
        void DeleteRecord(HistoryRecordViewModel historyRecordVm);
        HistoryRecordViewModel FindRecord(string sensorId);
        GlogSensorModel GetRecordGlogSensorModel(SensorType sensorType, string guidD);
        string BuildRecordGlogFile(SensorType sensorType, string guidD);
        /// <summary>
        /// The summary file and both email bodies are built from key-value pairs the caller passes
        /// in.
        /// </summary>
        string BuildRecordSummaryFile(IEnumerable<KeyValuePair<string, string>> items, string guidD);
        HistoryRecord InsertOrUpdateRecord(GlogSensorModel glogSensorData, byte[] ndefPayload);
        void SetRecordEnteredPin(string guidD, string enteredPin);
        string BuildRecordPlainEmailBody(IEnumerable<KeyValuePair<string, string>> items);
        string BuildRecordHtmlEmailBody(IEnumerable<KeyValuePair<string, string>> items);
        void InsertUsage(SensorType sensorType, ISensorData sensorData);
    }
}
