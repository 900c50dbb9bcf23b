using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

namespace EldaDor.Tests
{
    /// <summary>
    /// One phone for the test run, as the app holds its services once per process; its home is a new folder.
    /// </summary>
    public sealed class PhoneFixture : IDisposable
    {
        private readonly Process _webDav;

        public PhoneFixture()
        {
            if (Environment.GetEnvironmentVariable("ELDADOR_WEBDAV") == null)
                _webDav = StartWebDav();
            Home = Directory.CreateTempSubdirectory("eldador-phone-").FullName;
            Phone = new Phone.Phone(Home);
            StartScreen = Phone.Start();
        }

        /// <summary>
        /// Debian's nginx with .ci/webdav.conf in a temp prefix on a free port, named by ELDADOR_WEBDAV before the phone
        /// starts (it sets the cloud server of its new home from it); waits until it listens.
        /// </summary>
        private static Process StartWebDav()
        {
            var prefix = Directory.CreateTempSubdirectory("eldador-dav-").FullName;
            Directory.CreateDirectory(Path.Combine(prefix, "dav"));
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var conf = Path.Combine(prefix, "webdav.conf");
            File.WriteAllText(conf, File.ReadAllText(Path.Combine(Examples(), "..", ".ci", "webdav.conf")).Replace(":8642", ":" + port));
            var nginx = Process.Start("/usr/sbin/nginx", new[] { "-p", prefix, "-c", conf });
            Environment.SetEnvironmentVariable("ELDADOR_WEBDAV", "http://127.0.0.1:" + port);
            for (var tries = 0; tries < 100; tries++, System.Threading.Thread.Sleep(100))
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException)
                {
                }
            return nginx;
        }

        public static string CloudServer => global::Phone.Phone.CloudServer;

        public string Home { get; }

        public Phone.Phone Phone { get; }

        public string StartScreen { get; }

        /// <summary>Runs the command and gives what the phone said besides the screen, a line each.</summary>
        public string Said(string command)
        {
            var said = new List<string>();
            Action<string> listen = said.Add;
            Phone.Said += listen;
            Phone.Execute(command);
            Phone.Said -= listen;
            return String.Join("\n", said);
        }

        /// <summary>The text of examples/NAME with each (old, new) pair of replacements replaced in turn.</summary>
        public static string Example(string name, params string[] replacements)
        {
            var text = File.ReadAllText(Path.Combine(Examples(), name));
            for (var i = 0; i < replacements.Length; i += 2)
                text = text.Replace(replacements[i], replacements[i + 1]);
            return text;
        }

        /// <summary>Example(example, replacements) written as FILE into a new temp folder; gives its path.</summary>
        public static string SensorFile(string example, string file, params string[] replacements)
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory("eldador-sensor-").FullName, file);
            File.WriteAllText(path, Example(example, replacements));
            return path;
        }

        private static string Examples([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "..", "..", "examples");

        public void Dispose()
        {
            Phone.Dispose();
            _webDav?.Kill();
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }
}
