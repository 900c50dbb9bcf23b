// Stands in for the Xamarin.Essentials file types FileBase, ShareFile, ReadOnlyFile, EmailAttachment and FileResult.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileBase
    {
        /// <summary>
        /// The contentType argument is dropped and no ContentType or FileName property exists,
        /// whereas the Xamarin.Essentials FileBase keeps both.
        /// </summary>
        public FileBase(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));

        public override string ToString() => FullPath;
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath) { }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath, string contentType) : base(fullPath, contentType) { }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath) { }
    }
}
