using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataModel;
using DataModel.Enums;
using DataModel.Json;
using EldaDor.Helpers;
using EldaDor.Interfaces;
using EldaDor.Models;
using EldaDor.Services;
using Xunit;
using IFileHelper = EldaDor.PlatformInterfaces.IFileHelper;

namespace EldaDor.Tests
{
    /// <summary>In the phone's collection: its main thread runs what the history items hand to it.</summary>
    [Collection("phone")]
    public class DataServiceTests : IDisposable
    {
        private readonly string _home = Directory.CreateTempSubdirectory("eldador-home-").FullName;

        public void Dispose() => Directory.Delete(_home, true);

        [Fact]
        public void InsertedReadingIsFoundOpenedAndDeletedWithItsFiles()
        {
            var fileHelper = new FolderFileHelper(_home);
            var historyItems = new HistoryItems(fileHelper);
            WaitFor(() => historyItems.HistoryRecordVms.Count == AppGlobals.DemoHistoryRecords.Length);
            var dataService = new DataService(historyItems, new UsageItems(fileHelper), new NoGeoLocation(), new OemHelperBelmetec());

            var sensorData = SensorDataFactory.ProfileSettings(SensorType.BelmetecGlog2, 10, "Profile", true, 100, 10, 2.0,
                EN60721Class.ClassificationNone, true, -20, 40, true, 80, 60, true, 1, 2);
            sensorData.Info.SetUsageData("0011223344AB", "Test usage");
            var payload = sensorData.GetAllPayloadBytes(true);

            var record = dataService.InsertOrUpdateRecord(new GlogSensorModel(SensorType.BelmetecGlog2, payload), payload);

            WaitFor(() => dataService.FindRecord("0011223344AB") != null);
            var found = dataService.FindRecord("0011223344AB");
            Assert.Equal(record.GuidD, found.GuidD);
            Assert.Equal("Test usage", found.Shipment);
            var opened = dataService.GetRecordGlogSensorModel(found.BaseRecord.SensorType, found.GuidD);
            Assert.Equal("0011223344AB", opened.SensorId);
            var glogFile = dataService.BuildRecordGlogFile(SensorType.BelmetecGlog2, found.GuidD);
            Assert.True(File.Exists(glogFile));

            dataService.DeleteRecord(found);

            WaitFor(() => dataService.FindRecord("0011223344AB") == null);
            Assert.Empty(Directory.GetFiles(_home, found.GuidD + ".*"));
            WaitFor(() => !new SQLite.SQLiteConnection(fileHelper.GetDatabasePath("belmetec-glog-v2.db"))
                .Table<HistoryRecord>().Any(row => row.GuidD == found.GuidD));
        }

        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        private sealed class FolderFileHelper : IFileHelper
        {
            private readonly string _folder;
            public FolderFileHelper(string folder) => _folder = folder;
            public string GetDatabasePath(string filename) => Path.Combine(_folder, filename);
            public string GetDataFolderPath() => _folder;
            public bool FileExists(string path) => File.Exists(path);
            public void FileDelete(string path) => File.Delete(path);
            public void WriteAllLines(string path, string[] content) => File.WriteAllLines(path, content);
            public void WriteAllText(string path, string content) => File.WriteAllText(path, content);
            public void WriteAllBytes(string path, byte[] content) => File.WriteAllBytes(path, content);
            public byte[] ReadAllBytes(string path) => File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        private sealed class NoGeoLocation : IGeoLocationService
        {
            public Task<bool> CheckPermissionsAsync() => Task.FromResult(false);
            public Task<bool> HasNeededPermissionAsync() => Task.FromResult(false);
            public Task<GeoLocationData> GetCurrentAsync(bool locationOnly) => Task.FromResult<GeoLocationData>(null);
        }

    }
}
