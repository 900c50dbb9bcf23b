/*
 * Contract for uploading one file to a WebDAV server, plus the running flag that CloudUploadJob
 * sets under its lock.
 */
using System.Threading.Tasks;
using DecaTec.WebDav;

namespace EldaDor.Interfaces
{
    public interface ICloudService
    {
        Task<bool> WebDavServerUploadFileAsync(WebDavSession webDavSession, string cloudFolder, string remoteFName, ICloudUploadData cloudUploadData, byte[] glogPayload);
        bool CloudUploadJobRunning { get; set; }
    }
}
