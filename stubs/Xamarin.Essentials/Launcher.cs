// Stands in for Xamarin.Essentials Launcher and OpenFileRequest: the phone opens a file or web address in another app.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>The phone's other apps, given the file path or address; null means none. By default a line on the console.</summary>
        public static Action<string> Opening { get; set; } = target => Console.WriteLine($"[open] {target}");

        public static Task OpenAsync(Uri uri) => Open(uri.AbsoluteUri);

        public static Task OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);

        private static Task Open(string target)
        {
            if (Opening == null)
                throw new FeatureNotSupportedException("No app on this phone opens " + target);
            Opening(target);
            return Task.CompletedTask;
        }
    }
}
