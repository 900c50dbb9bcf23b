using System;
using System.IO;
using Xunit;

namespace EldaDor.Tests
{
    /// <summary>
    /// One phone for the test run, as the app holds its services once per process; its home is a new folder.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        public PhoneFixture()
        {
            Home = Directory.CreateTempSubdirectory("eldador-phone-").FullName;
            // Uploads go to the WebDAV server that .ci/run starts, never to the address the code names.
            File.WriteAllText(Path.Combine(Home, "preferences.json"), $"{{\"cloud_server\": \"{CloudServer}\"}}");
            Phone = new Phone.Phone(Home);
            StartScreen = Phone.Start();
        }

        /// <summary>The nginx WebDAV server of .ci/webdav.conf, or the one ELDADOR_WEBDAV names.</summary>
        public static string CloudServer => Environment.GetEnvironmentVariable("ELDADOR_WEBDAV") ?? "http://127.0.0.1:8642";

        public string Home { get; }

        public Phone.Phone Phone { get; }

        public string StartScreen { get; }

        public void Dispose()
        {
            Phone.Dispose();
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
