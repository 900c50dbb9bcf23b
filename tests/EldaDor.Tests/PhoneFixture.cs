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
            Phone = new Phone.Phone(Home);
            StartScreen = Phone.Start();
        }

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
