// Stands in for Xamarin.Essentials Share and ShareFileRequest: the phone's share sheet opens with the file.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>The phone's share sheet; null means the phone has none. By default a line on the console.</summary>
        public static Action<ShareFileRequest> Sharing { get; set; } = request =>
            Console.WriteLine($"[share] {request.Title}: {request.File}");

        public static Task RequestAsync(ShareFileRequest request)
        {
            if (Sharing == null)
                throw new FeatureNotSupportedException("No share sheet on this phone.");
            Sharing(request);
            return Task.CompletedTask;
        }
    }
}
