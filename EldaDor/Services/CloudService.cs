/*
 * Uploads a sensor log payload, together with the caller's location data, to a WebDAV server. A
 * helper packs both into an in-memory stream, which is uploaded under the target name with a
 * "-temp" suffix and then moved onto the final name with overwrite enabled. The final path is
 * therefore only written after the whole upload has succeeded. Failed steps and exceptions are
 * logged and reported as false rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using CommonExtension;

using DataModel;
using DataModel.Cloud;
using DataModel.Interfaces;

using DecaTec.WebDav;

using EldaDor.Interfaces;

using Logging;

namespace EldaDor.Services
{
    public class CloudService : ICloudService
    {
        #region ICloudService

        public async Task<bool> WebDavServerUploadFileAsync(WebDavSession webDavSession, string cloudFolder, string remoteFName, ICloudUploadData cloudUploadData, byte[] glogPayload)
        {
            try
            {
                // Short name used only in log lines: the last folder segment plus the file name,
                // e.g. folder "/logs/sensorA" and file "x.glog" give "sensorA/x.glog".
                var logFName = $"{cloudFolder.Split('/').LastOrDefault()}/{remoteFName}";
                // The cloud folder is expected to begin with a slash, since it is joined straight
                // after the server address.
                var cloudUrl = $"{Helpers.Settings.CloudServer}{cloudFolder}/{remoteFName}";

                this.LogInfo($"WebDavServerUploadFileAsync() => '{logFName}'...");

                // build full upload url with 'temp' rename
                var tempUrl = $"{cloudUrl}-temp";

                // ...and do upload as temp-file
                using (var memStream = GlogCloudStream(cloudUploadData, glogPayload))
                {
                    var fileUploaded = await webDavSession.UploadFileAsync(tempUrl, memStream);
                    if (!fileUploaded)
                    {
                        this.LogWarn($"WebDavServerUploadFileAsync() => upload '{logFName}-temp' FAILED!");
                        return false;
                    }
                }

                // ...rename finished temp-file
                var fileRenamed = await webDavSession.MoveAsync(tempUrl, cloudUrl, true);
                // A failed move leaves the "-temp" file on the server; the call still reports
                // false.
                if (!fileRenamed)
                {
                    this.LogWarn($"WebDavServerUploadFileAsync() => rename '{logFName}' FAILED!");
                    return false;
                }

                this.LogInfo($"WebDavServerUploadFileAsync() => upload '{logFName}' successful.");

                // ...and we are done!
                return true;
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Plain settable flag with no logic here; callers own setting and reading it.
        /// </summary>
        public bool CloudUploadJobRunning { get; set; }

        #endregion

        #region helpers

        /// <summary>
        /// The location fields and the payload are written by an UploadWriter built with an MD5
        /// hash algorithm, using the record type bytes derived from the sensor type; its full byte
        /// buffer becomes the returned stream, which the caller disposes.
        /// </summary>
        private static MemoryStream GlogCloudStream(ICloudUploadData cloudUploadData, byte[] glogPayload)
        {
            var glogUpload = new GlogUpload
            {
                LocationAccuracy = cloudUploadData.LocationAccuracy,
                LocationAltitude = cloudUploadData.LocationAltitude,
                LocationLatitude = cloudUploadData.LocationLatitude,
                LocationLongitude = cloudUploadData.LocationLongitude
            };

            var uploadWriter = new UploadWriter(new Md5HashAlgorithm());
            uploadWriter.WriteData(glogUpload, glogPayload, SensorTypes.GetRecordTypeAsByteArray(cloudUploadData.SensorType));

            return new MemoryStream(uploadWriter.FullByteBuffer());
        }

        #endregion
    }
}
