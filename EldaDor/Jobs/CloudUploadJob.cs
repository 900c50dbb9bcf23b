/*
 * Guards each run with a static lock and the cloud service's running flag, so a start during an
 * active run only marks one more run. In one WebDAV session, a run first uploads each waiting
 * history record's payload as GuidD.glog, then each usage record's Base64 payload as GuidD.usage.
 * It marks only the records whose upload the service reports as done. The finally block clears the
 * flag and reads the rerun mark under the same lock, and a marked rerun starts at once.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using DecaTec.WebDav;
using EldaDor.Interfaces;
using Logging;
using Plugin.BackgroundService;
using Xamarin.Essentials;

namespace EldaDor.Jobs
{
    /// <summary>
    /// Uploads the readings and usages that wait for the cloud, one run at a time; the
    /// background service runs it every Interval.
    /// </summary>
    public class CloudUploadJob : IPeriodicTask
    {
        /// <summary>
        /// Static, so all instances share one lock and one rerun mark; the running flag itself
        /// lives on ICloudService.
        /// </summary>
        private static readonly object RunningLock = new object();
        private static bool _runAgain;
        private readonly IHistoryItems _historyItems;
        private readonly IUsageItems _usageItems;
        private readonly ICloudService _cloudService;

        public CloudUploadJob(int intervalInMinutes, IHistoryItems historyItems, IUsageItems usageItems, ICloudService cloudService)
        {
            Interval = TimeSpan.FromMinutes(intervalInMinutes);
            _historyItems = historyItems;
            _usageItems = usageItems;
            _cloudService = cloudService;
        }

        public TimeSpan Interval { get; set; }

        public async Task<bool> StartJob()
        {
            lock (RunningLock)
            {
                if (_cloudService.CloudUploadJobRunning)
                {
                    // Records changed during the running upload (e.g. a location came) go in one more run.
                    _runAgain = true;
                    return true;
                }
                // The flag is set inside the lock, so two starts at the same moment cannot both
                // reach the upload.
                _cloudService.CloudUploadJobRunning = true;
            }

            var runAgain = false;
            try
            {
                var oemHelper = App.GetService<IOemHelper>();
                // Returns true without uploading when the edition lacks cloud upload or there is
                // no internet; the finally block still clears the flag.
                if (!oemHelper.IsCloudUploadSupported || Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    return true;
                }

                using (var webDavSession = new WebDavSession(new NetworkCredential(Helpers.Settings.CloudUser, Helpers.Settings.CloudPassword)))
                {
                    foreach (var historyRecordVm in _historyItems.GetItemsToUpload())
                    {
                        var record = historyRecordVm.BaseRecord;
                        // The coordinates are copied before the await and passed to SetIsUploaded,
                        // so the marked position is the one sent with the file.
                        double latitude = record.LocationLatitude, longitude = record.LocationLongitude;
                        var payload = _historyItems.GetPayload(record.GuidD);
                        // A record with no payload is skipped and not marked as uploaded.
                        if (payload != null && await _cloudService.WebDavServerUploadFileAsync(webDavSession, CloudFolder(oemHelper, record.CloudCustomerId), $"{record.GuidD}.glog", record, payload))
                        {
                            _historyItems.SetIsUploaded(record.GuidD, latitude, longitude);
                        }
                    }

                    foreach (var usageModel in _usageItems.GetItemsToUpload())
                    {
                        var record = usageModel.BaseRecord;
                        double latitude = record.LocationLatitude, longitude = record.LocationLongitude;
                        // Convert.FromBase64String throws on malformed text, which ends the whole
                        // run in the catch.
                        if (await _cloudService.WebDavServerUploadFileAsync(webDavSession, CloudFolder(oemHelper, record.CloudCustomerId), $"{record.GuidD}.usage", record, Convert.FromBase64String(record.Base64Payload)))
                        {
                            _usageItems.SetIsUploaded(record.GuidD, latitude, longitude);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends this run after logging; records already marked stay marked.
                this.LogError(e);
            }
            finally
            {
                lock (RunningLock)
                {
                    _cloudService.CloudUploadJobRunning = false;
                    // The mark is read and cleared together with the flag, so a start arriving
                    // after this point begins a fresh run instead of marking one.
                    runAgain = _runAgain;
                    _runAgain = false;
                }
            }

            // A rerun calls StartJob again, which takes the flag anew; the result is true, or the
            // rerun's result.
            return !runAgain || await StartJob();
        }

        /// <summary>
        /// A record with a cloud customer id goes into that customer's folder, if the edition has
        /// them; everything else into the default folder.
        /// </summary>
        private static string CloudFolder(IOemHelper oemHelper, string cloudCustomerId)
        {
            // For example, if customer ids are supported and the id is "A1", the folder is
            // CloudFolderCustomerBase followed by "/A1"; a null or empty id gives
            // CloudFolderDefault.
            return oemHelper.IsCloudCustomerIdSupported && !string.IsNullOrEmpty(cloudCustomerId)
                ? $"{oemHelper.CloudFolderCustomerBase}/{cloudCustomerId}"
                : oemHelper.CloudFolderDefault;
        }
    }
}
