/*
 * Keeps an observable list of history-record view models in step with a local history database and
 * per-record data files. The constructor opens the database, creating it if the file is absent,
 * and loads its rows in the background; it then queues each view model onto the main thread and
 * sorts the list newest first. Writes go to the files and the database under _lock. Changes to the
 * collection are queued on the main thread, where the same lock is taken again. Location and
 * upload updates mark records, raise DataChanged with the affected GUIDs and can start the app's
 * cloud upload job.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataModel;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.PlatformInterfaces;
using IFileHelper = EldaDor.PlatformInterfaces.IFileHelper;
using EldaDor.ViewModels.Items;
using Logging;
using Xamarin.Forms;

namespace EldaDor.Services
{
    public class HistoryItems : IHistoryItems, IGeoLocationItems
    {
        /// <summary>
        /// Guards HistoryRecordVms and the database and file writes. Monitor locks are re-entrant,
        /// so a main-thread callback that takes it again cannot block its own thread.
        /// </summary>
        private readonly object _lock;
        private readonly HistoryDatabase _database;
        private readonly Datafile _datafile;

        public event DataChangedDelegate DataChanged;

        /// <summary>
        ///     Must not be changed in any other component - only a bindable source inside
        /// </summary>
        public ObservableCollection<HistoryRecordViewModel> HistoryRecordVms { get; } = new ObservableCollection<HistoryRecordViewModel>();

        public HistoryItems(IFileHelper fileHelper)
        {
            _lock = new object();

            var databasePath = fileHelper.GetDatabasePath("belmetec-glog-v2.db");
            // True only when the database file does not exist yet, so an existing file is opened
            // rather than created.
            var createIfNotExisting = !fileHelper.FileExists(databasePath);
            _database = new HistoryDatabase(databasePath, createIfNotExisting);
            _datafile = new Datafile(fileHelper);

            this.LogInfo("HistoryItems(): QueryListAsync...");
            // The load runs as a continuation, so the constructor returns at once and
            // HistoryRecordVms starts empty until the queued adds run; a failed query is only
            // logged.
            _database.QueryListAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    this.LogError(task.Exception);
                    return;
                }

                // Rows whose GuidD equals Globals.EmptyGuidD are skipped and never reach the list.
                foreach (var historyRecord in task.Result.Where(historyRecord => !historyRecord.GuidD.Equals(Globals.EmptyGuidD)))
                {
                    if (historyRecord.SensorType == SensorType.Unknown)
                    {
                        // The missing sensor type is filled in before the view model is built, so
                        // the view model sees the updated value.
                        historyRecord.SensorType = _database.UpdateMissingSensorType(historyRecord);
                    }

                    this.LogInfo("HistoryItems(): Add " + historyRecord.Shipment + " (ID=" + historyRecord.SensorId + ",GUID=" + historyRecord.GuidD + ")");

                    var historyRecordVm = new HistoryRecordViewModel(historyRecord);
                    Device.BeginInvokeOnMainThread(() => { lock (_lock) { HistoryRecordVms.Add(historyRecordVm); } });
                }

                // Queued after every add of the loop, so the sort runs once over the loaded rows
                // instead of once per row.
                Device.BeginInvokeOnMainThread(() => { lock (_lock) { SortHistoryRecords(); } });
            });
        }

        #region IHistoryItems

        public string BuildGlogFile(SensorType sensorType, string guidD)
        {
            GeoLocationData geoLocation;

            lock (_lock)
            {
                // geoLocation stays null when no loaded record has this guidD, and it is passed on
                // to the data file as null.
                geoLocation = HistoryRecordVms.FirstOrDefault(record => record.GuidD == guidD)?.GeoLocation;
            }

            return _datafile.BuildGlogFile(sensorType, guidD, geoLocation);
        }

        public string BuildGlogSummaryFile(string[] itemStrings, string guidD)
        {
            return _datafile.BuildGlogSummaryFile(itemStrings, guidD);
        }

        public byte[] GetPayload(string guidD)
        {
            return _datafile.GetPayload(guidD);
        }

        /// <summary>
        /// The NDEF file and the database row are both written under the lock, and the database
        /// write is waited on. The returned view model is not yet in the list, because its add is
        /// only queued. Any exception is logged and yields null. On success the cloud upload job is
        /// also started.
        /// </summary>
        public HistoryRecordViewModel InsertOrUpdate(byte[] ndefPayload, HistoryRecord historyRecord)
        {
            try
            {
                lock (_lock)
                {
                    _datafile.WriteNdefFile(historyRecord.GuidD, ndefPayload);

                    _database.InsertOrReplaceAsync(historyRecord).Wait();

                    var historyRecordVm = new HistoryRecordViewModel(historyRecord);

                    Device.BeginInvokeOnMainThread(
                        () =>
                        {
                            // sequentially call ObservableCollection methods to avoid "...multi-threaded operations..." exception
                            lock (_lock)
                            {
                                // An entry equal to the new view model is replaced rather than added a
                                // second time. It is looked up here, after any earlier queued add has run.
                                var foundRecordVm = HistoryRecordVms.FirstOrDefault(record => record.Equals(historyRecordVm));
                                if (foundRecordVm != null)
                                {
                                    HistoryRecordVms.Remove(foundRecordVm);
                                }
                                HistoryRecordVms.Add(historyRecordVm);
                                // Sorting after every insert keeps the list ordered newest first
                                // even when a replaced entry had a different timestamp.
                                SortHistoryRecords();
                            }
                        }
                    );

                    (Application.Current as App)?.RunCloudUploadJob();

                    return historyRecordVm;
                }
            }
            catch (Exception e)
            {
                this.LogError(e);
                return null;
            }
        }

        public void Delete(HistoryRecordViewModel historyRecordVm)
        {
            try
            {
                lock (_lock)
                {
                    // A row that cannot be deleted keeps its files and its list entry.
                    _database.DeleteAsync(historyRecordVm.BaseRecord).Wait();
                    _datafile.DeleteAllFiles(historyRecordVm.GuidD);
                    // Removal is queued, so the entry stays visible until the main thread runs the
                    // callback, while its row and files are already gone.
                    Device.BeginInvokeOnMainThread(() => { lock (_lock) { HistoryRecordVms.Remove(historyRecordVm); } });
                }
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }

        public void SetEnteredPin(string guidD, string enteredPin)
        {
            try
            {
                lock (_lock)
                {
                    var historyRecordVm = HistoryRecordVms.FirstOrDefault(record => record.GuidD == guidD);
                    if (historyRecordVm == null)
                    {
                        this.LogWarn("SetEnteredPin(" + guidD + "): not found!");
                        return;
                    }

                    // An unchanged PIN causes no database write and no status refresh.
                    if (historyRecordVm.EnteredPin == enteredPin)
                    {
                        return; // nothing to do, so return
                    }

                    historyRecordVm.BaseRecord.EnteredPin = enteredPin;
                    // The write is started without waiting, so the method can return before the
                    // row is stored.
                    _database.InsertOrReplaceAsync(historyRecordVm.BaseRecord);

                    Device.BeginInvokeOnMainThread(() => { historyRecordVm.UpdateEventStatus(); });
                }
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }

        #endregion

        #region IGeoLocationItems

        public void UpdateGeoLocation(GeoLocationData geoLocation, List<string> guidDs)
        {
            try
            {
                lock (_lock)
                {
                    // Listeners get one notification for the whole list, even for GUIDs that turn
                    // out not to be loaded.
                    Device.BeginInvokeOnMainThread(() => { DataChanged?.Invoke(guidDs, geoLocation.ToString()); });

                    var needReupload = false;
                    foreach (var guidD in guidDs)
                    {
                        var historyRecordVm = HistoryRecordVms.FirstOrDefault(record => record.GuidD == guidD);
                        if (historyRecordVm == null)
                        {
                            this.LogWarn("UpdateGeoLocation(" + guidD + "): not found!");
                            continue;
                        }

                        this.LogInfo($"UpdateGeoLocation({guidD}): LON={geoLocation?.Longitude}/LAT={geoLocation?.Latitude}");

                        historyRecordVm.BaseRecord.SetGeoLocation(geoLocation);
                        // Clearing IsUploaded makes GetItemsToUpload return this record again, so
                        // the new location gets uploaded.
                        historyRecordVm.BaseRecord.IsUploaded = false;
                        _database.InsertOrReplaceAsync(historyRecordVm.BaseRecord);

                        Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                historyRecordVm.IsSearchingGeolocation = false;
                                historyRecordVm.UpdateUploadStatus();
                            }
                        );

                        // Set only when at least one GUID was found. If every GUID is missing, the
                        // upload job is not started.
                        needReupload = true;
                    }

                    if (!needReupload)
                    {
                        return;
                    }

                    (Application.Current as App)?.RunCloudUploadJob();
                }
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }

        /// <summary>
        /// Only clears the searching flag on the view models and notifies listeners with an empty
        /// string; nothing is written to the database.
        /// </summary>
        public void ResetSearchingGeolocation(List<string> guidDs)
        {
            try
            {
                lock (_lock)
                {
                    // inform everybody within MainPage.Carousel, that guidDs are changed
                    Device.BeginInvokeOnMainThread(() => { DataChanged?.Invoke(guidDs, string.Empty); });

                    foreach (var guidD in guidDs)
                    {
                        var historyRecordVm = HistoryRecordVms.FirstOrDefault(record => record.GuidD == guidD);
                        if (historyRecordVm == null)
                        {
                            this.LogWarn("ResetSearchingGeolocation(" + guidD + "): not found!");
                            continue;
                        }

                        Device.BeginInvokeOnMainThread(() => { historyRecordVm.IsSearchingGeolocation = false; });
                    }
                }
            }
            catch (Exception e)
            {
                this.LogError(e);
            }
        }

        public IList<HistoryRecordViewModel> GetItemsToUpload()
        {
            lock (_lock)
            {
                // ToList returns a copy, so the caller can iterate it outside the lock while the
                // collection keeps changing.
                return HistoryRecordVms.Where(record => record.WithCloudConnection && !record.IsUploaded).ToList();
            }
        }

        public void SetIsUploaded(string guidD, double uploadedLocationLatitude, double uploadedLocationLongitude)
        {
            lock (_lock)
            {
                var historyRecordVm = HistoryRecordVms.FirstOrDefault(record => record.GuidD == guidD);
                if (historyRecordVm == null)
                {
                    this.LogWarn("SetIsUploaded(" + guidD + "): not found!");
                    return;
                }

                // Example: an upload sent with latitude 48.1, but the record now holds 48.2 after
                // UpdateGeoLocation. The check fails and IsUploaded stays false, so the next
                // upload job sends the newer location.
                if (!historyRecordVm.GeoLocationEquals(uploadedLocationLatitude, uploadedLocationLongitude))
                {
                    //No update since the location has meanwhile changed
                    return;
                }

                // Set before the database write so the in-memory record and the stored row agree
                // once the write completes.
                historyRecordVm.BaseRecord.IsUploaded = true;

                // inform ContentPages of MainPage.Carousel to refresh their content
                Device.BeginInvokeOnMainThread(() => { DataChanged?.Invoke(new List<string> {guidD}, null, true); });

                _database.InsertOrReplaceAsync(historyRecordVm.BaseRecord);
                Device.BeginInvokeOnMainThread(() => { historyRecordVm.UpdateUploadStatus(); });
            }
        }
        #endregion

        private void SortHistoryRecords()
        {
            // The arguments are swapped in the comparison, so the order is descending: a reading
            // at 10:00 comes before one at 09:00. Callers hold _lock before calling.
            HistoryItemsHelper.Sort(HistoryRecordVms, (record1, record2) => record2.ReadUtcTimestamp.CompareTo(record1.ReadUtcTimestamp));
        }
    }
}
