// Stands in for Xamarin.Essentials FilePicker, PickOptions and FilePickerFileType: the phone's user picks a file.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        private FilePickerFileType(params string[] mimeTypes) => Value = mimeTypes;

        public static FilePickerFileType Pdf { get; } = new FilePickerFileType("application/pdf");

        /// <summary>The MIME types the picker offers.</summary>
        public IEnumerable<string> Value { get; }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>
        /// The phone's picker: gives the path the user picks, or null when the user backs out. By default a
        /// line on the console and no file.
        /// </summary>
        public static Func<PickOptions, Task<string>> Picking { get; set; } = options =>
        {
            Console.WriteLine($"[pick file] {options.PickerTitle} ({string.Join(", ", options.FileTypes?.Value ?? new string[0])})");
            return Task.FromResult<string>(null);
        };

        public static async Task<FileResult> PickAsync(PickOptions options)
        {
            if (Picking == null)
                throw new FeatureNotSupportedException("No file picker on this phone.");
            var path = await Picking(options);
            return path == null ? null : new FileResult(path);
        }
    }
}
