/*
 * Thin wrappers over System.IO for the app's local storage. The database path and the data folder
 * both come from the Personal special folder, so GetDatabasePath("app.db") gives that folder
 * combined with "app.db".
 */
using System;
using System.IO;
using EldaDor.Droid.Implementations;
using EldaDor.PlatformInterfaces;

[assembly: Xamarin.Forms.Dependency(typeof(FileHelper))]
namespace EldaDor.Droid.Implementations
{
    public class FileHelper : IFileHelper
    {
        public string GetDatabasePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return Path.Combine(path, filename);
        }

        public string GetDataFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void FileDelete(string path)
        {
            // Checking first makes deleting a missing file do nothing.
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// File.WriteAllLines and the other Write methods replace any existing file content.
        /// </summary>
        public void WriteAllLines(string path, string[] content)
        {
            File.WriteAllLines(path, content);
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        public void WriteAllBytes(string path, byte[] content)
        {
            File.WriteAllBytes(path, content);
        }

        public byte[] ReadAllBytes(string path)
        {
            // Returns null for a missing file instead of letting File.ReadAllBytes throw, so
            // callers must test for null.
            if (!File.Exists(path))
                return null;

            return File.ReadAllBytes(path);
        }
    }
}
