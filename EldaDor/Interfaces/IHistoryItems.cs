/*
 * Declares the store of history records behind their view models. It covers insert or update from
 * an NDEF payload, delete, PIN entry, and glog file building by guidD. It also holds the upload
 * queue that CloudUploadJob drains through GetItemsToUpload, GetPayload and SetIsUploaded.
 * DataChanged reports the changed guidDs with a geolocation text and an optional upload state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataModel;
using EldaDor.Models;
using EldaDor.ViewModels.Items;

namespace EldaDor.Interfaces
{
    public delegate void DataChangedDelegate(List<string> guidDs, string geoLocationText, bool? isUploaded = null);

    public interface IHistoryItems
    {
        event DataChangedDelegate DataChanged;
        ObservableCollection<HistoryRecordViewModel> HistoryRecordVms { get; }
        string BuildGlogFile(SensorType sensorType, string guidD);
        string BuildGlogSummaryFile(string[] itemStrings, string guidD);
        byte[] GetPayload(string guidD);
        HistoryRecordViewModel InsertOrUpdate(byte[] ndefPayload, HistoryRecord historyRecord);
        void Delete(HistoryRecordViewModel historyRecordVm);
        void SetEnteredPin(string guidD, string enteredPin);
        IList<HistoryRecordViewModel> GetItemsToUpload();
        void SetIsUploaded(string guidD, double uploadedLocationLatitude, double uploadedLocationLongitude);
    }
}
