/*
 * Store of usage records: insert or update, delete by guidD, and the upload queue that
 * CloudUploadJob reads and marks.
 */
using System.Collections.Generic;
using EldaDor.Models;

namespace EldaDor.Interfaces
{
    public interface IUsageItems
    {
        void InsertOrUpdate(UsageRecord usageRecord);
        void Delete(string guidD);
        IList<UsageModel> GetItemsToUpload();
        void SetIsUploaded(string guidD, double uploadedLocationLatitude, double uploadedLocationLongitude);
    }
}
