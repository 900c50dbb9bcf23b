/*
 * Keeps an in-memory list of usage models that mirrors records in a local database file and tracks
 * each record through geolocation lookup and cloud upload. The constructor loads stored records in
 * the background. InsertOrUpdate saves a record, marks it as waiting for a location, and starts
 * the upload job. UpdateGeoLocation or ResetSearchingGeolocation then clears that flag.
 * SetIsUploaded removes a record once its upload matches its current coordinates. All access to
 * the list goes through one lock, because the load continuation, main-thread UI updates and
 * callers can run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.PlatformInterfaces;
using IFileHelper = EldaDor.PlatformInterfaces.IFileHelper;
using Logging;
using Xamarin.Forms;

namespace EldaDor.Services
{
    public class UsageItems : IUsageItems, IGeoLocationItems
    {
        /// <summary>
        /// Guards UsageModels. It is taken by the load continuation, the queued UI update and every
        /// public method.
        /// </summary>
        private readonly object _lock;
        private readonly UsageDatabase _database;

        /// <summary>
        /// A record stays in this list until Delete, SetIsUploaded or ResetSearchingGeolocation
        /// removes it together with its database row.
        /// </summary>
        private List<UsageModel> UsageModels { get; } = new List<UsageModel>();

        public UsageItems(IFileHelper fileHelper)
        {
            _lock = new object();
            string databasePath = fileHelper.GetDatabasePath("belmetec-usage.db");
            _database = new UsageDatabase(databasePath);
            
            this.LogInfo("UsageItems(): QueryListAsync...");
            
            // The load finishes in a continuation, so calls made before then find an empty or
            // partly filled list and log "not found".
            _database.QueryListAsync().ContinueWith(task =>
            {
                lock (_lock)
                {
                    foreach (var record in task.Result)
                    {
                        this.LogInfo("UsageItems(): Add GUID=" + record.GuidD + ")");
                        UsageModels.Add(new UsageModel(record));
                    }
                }
            });
        }

        public void InsertOrUpdate(UsageRecord usageRecord)
        {
            try
            {
                lock (_lock)
                {
                    _database.InsertOrReplaceAsync(usageRecord);

                    // Flagged as searching so that Delete and SetIsUploaded leave it alone until
                    // UpdateGeoLocation or ResetSearchingGeolocation clears the flag.
                    var usageModel = new UsageModel(usageRecord)
                    {
                        IsSearchingGeolocation = true
                    };
                    // Update of UI
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The lambda runs later on the main thread, after the outer lock has been
                        // released, so it must take the lock again.
                        lock (_lock)
                        {
                            // Looked up when it runs, so an earlier queued add of the same record is replaced.
                            var foundUsageModel = UsageModels.FirstOrDefault(record => record.Equals(usageModel));
                            if (foundUsageModel != null)
                            {
                                UsageModels.Remove(foundUsageModel);
                            }
                            UsageModels.Add(usageModel);
                        }
                    });

                    // The upload job starts while the location is still pending; SetIsUploaded
                    // skips such records, so their database rows are kept.
                    if (Application.Current is App app)
                    {
                        app.RunCloudUploadJob();
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }
        }

        public void Delete(string guidD)
        {
            lock (_lock)
            {
                var usageModel = UsageModels.FirstOrDefault(record => record.GuidD == guidD);
                if (usageModel == null)
                {
                    this.LogWarn("Delete(" + guidD + "): not found!");
                    return;
                }

                // A record still waiting for a location is kept, so the later geolocation update
                // can still find it.
                if (usageModel.IsSearchingGeolocation)
                {
                    this.LogInfo("Delete(" + guidD + "): still searching for geolocation, don't delete");
                    return;
                }

                _database.DeleteAsync(usageModel.BaseRecord);
                UsageModels.Remove(usageModel);
            }
        }

        public void UpdateGeoLocation(GeoLocationData geoLocation, List<string> guidDs)
        {
            try
            {
                lock (_lock)
                {
                    // Stays false when no GUID matches, so no upload is started. For example, with
                    // ["a", "b"] where only "b" is in the list, one record is updated and the job
                    // runs once.
                    var needReupload = false;

                    foreach (var guidD in guidDs)
                    {
                        var usageModel = UsageModels.FirstOrDefault(record => record.GuidD == guidD);
                        if (usageModel == null)
                        {
                            this.LogWarn("UpdateGeoLocation(" + guidD + "): not found!");
                            continue;
                        }

                        this.LogInfo($"UpdateGeoLocation({guidD}): LON={geoLocation?.Longitude}/LAT={geoLocation?.Latitude}");

                        usageModel.BaseRecord.SetGeoLocation(geoLocation);
                        // Clearing the flag lets SetIsUploaded delete this record after the next
                        // upload.
                        usageModel.IsSearchingGeolocation = false;
                        
                        _database.InsertOrReplaceAsync(usageModel.BaseRecord);

                        needReupload = true;
                    }

                    if (!needReupload)
                    {
                        return;
                    }

                    if (Application.Current is App app)
                    {
                        app.RunCloudUploadJob();
                    }
                }
            }
            
            catch (Exception ex)
            {
                this.LogError(ex);
            }
        }

        public void ResetSearchingGeolocation(List<string> guidDs)
        {
            try
            {
                lock (_lock)
                {
                    foreach (var guidD in guidDs)
                    {
                        var usageModel = UsageModels.FirstOrDefault(record => record.GuidD == guidD);
                        if (usageModel == null)
                        {
                            this.LogWarn("ResetSearchingGeolocation(" + guidD + "): not found!");
                            continue;
                        }

                        this.LogInfo("ResetSearchingGeolocation(" + guidD + ")");

                        // An already uploaded record will get no location now, so it is removed.
                        // Otherwise it is kept with the flag cleared, so it can still be uploaded
                        // and removed later.
                        if (usageModel.IsUploaded)
                        {
                            _database.DeleteAsync(usageModel.BaseRecord);
                            UsageModels.Remove(usageModel);
                            continue;
                        }
                        
                        usageModel.IsSearchingGeolocation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex);
            }
        }

        public IList<UsageModel> GetItemsToUpload()
        {
            lock (_lock)
            {
                // Returns a copy of the list so callers can iterate without holding the lock. The
                // UsageModel objects themselves are shared, not copied.
                return UsageModels.ToList();
            }
        }

        public void SetIsUploaded(string guidD, double uploadedLocationLatitude, double uploadedLocationLongitude)
        {
            lock (_lock)
            {
                var usageModel = UsageModels.FirstOrDefault(record => record.GuidD == guidD);
                if (usageModel == null)
                {
                    this.LogWarn("SetIsUploaded(" + guidD + "): not found!");
                    return;
                }

                if (usageModel.IsSearchingGeolocation)
                {
                    this.LogInfo("SetIsUploaded(" + guidD + "): still searching for geolocation, don't delete");
                    return;
                }

                // Protects against a location change that happens during an upload. For example,
                // if 1.0/2.0 was uploaded but UpdateGeoLocation has since set 1.5/2.0 and
                // GeoLocationEquals reports a mismatch, the record stays for the next upload.
                if (!usageModel.GeoLocationEquals(uploadedLocationLatitude, uploadedLocationLongitude))
                {
                    this.LogInfo("SetIsUploaded(" + guidD + "): geolocation has been updated, don't delete");
                    return;
                }

                _database.DeleteAsync(usageModel.BaseRecord);
                UsageModels.Remove(usageModel);
            }
        }
    }
}
