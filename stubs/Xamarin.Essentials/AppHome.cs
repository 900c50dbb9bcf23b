// Stands in for the app's private storage on the phone: the folder ELDADOR_HOME (default ~/.eldador).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    internal static class AppHome
    {
        internal static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ELDADOR_HOME");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".eldador");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
