/*
 * Checks the glog payload of SensorData: a reading with events in its shock, temperature, battery,
 * tamper and environmental logs is written with GetAllPayloadBytes and read back through
 * GlogReader for both glog sensor types, every one-byte change of that payload must be refused,
 * and Merge must combine two readings of the same sensor. SensorWithEvents builds the shared
 * reading from a profile, a log file info and two shock details, then adds the logs one kind at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Enums;
using DataModel.Glog;
using DataModel.Json;
using Xunit;

namespace EldaDor.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// Every timestamp is an offset from T0 in UTC, so the events fall between T0 plus 2 and
        /// plus 8 hours.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2024, 3, 4, 5, 6, 7, DateTimeKind.Utc);

        private static SensorData SensorWithEvents(SensorType sensorType)
        {
            // The round-trip test expects this profile's "12" and "3456" back as the tamper's
            // display and stop pins.
            var profile = SensorDataFactory.ProfileSettings(sensorType, T0, 24, T0.AddHours(1), T0.AddDays(30),
                new Guid("2d603411-3918-4a56-9e80-aaecf161f4f8"), "Demo #11-04", "Profile 1", true, 400, 20, 2.5, 'A',
                EN60721Class.Classification2M5, true, -10, 45, true, 80, 5, true, 0.5, 4.1, false, "12", "3456");
            // The log info counts 6 entries, written from index 0 to 6 in a log of size 500,
            // starting an hour after T0.
            var logFileInfo = JsonFactory.GetLogFileInfo(new LogFileInfo { size = 500, count = 6, readIndex = 0, writeIndex = 6, startTime = T0.AddHours(1) });
            // The two details hold three and two samples per axis, so the round trip must keep
            // each list's length.
            var details = new[]
            {
                new LogShockEventDetails { timeStamp = T0.AddHours(2), value = 12.34, peakIndex = 5, x = new List<double> { 1, 200, 30 }, y = new List<double> { 4, 5, 6 }, z = new List<double> { 7, 8, 255 } },
                new LogShockEventDetails { timeStamp = T0.AddHours(3), value = 20.5, peakIndex = 2, x = new List<double> { 9, 10 }, y = new List<double> { 11, 12 }, z = new List<double> { 13, 14 } }
            };
            var sensorData = new SensorData(sensorType, profile.Info, profile.Shock, profile.Climate, profile.Temperature,
                profile.Battery, profile.Tamper, profile.ExtendedData, logFileInfo, details);
            // One Motion and one Alive entry share the shock log; the round trip counts only one
            // shock event among them.
            sensorData.AddLogfileShockAndAlive(new[]
            {
                new LogShockEvent { timeStamp = T0.AddHours(2), type = EventType.Motion, x = 100, y = 20, z = 250 },
                new LogShockEvent { timeStamp = T0.AddHours(5), type = EventType.Alive, x = 0, y = 1, z = 2 }
            });
            sensorData.AddLogfileTemperature(new[] { new LogTemperatureEvent { timeStamp = T0.AddHours(4), type = EventType.TemperatureHigh, temperature = 46.5, peak = 2 } });
            sensorData.AddLogfileBattery(new[] { new LogBatteryEvent { timeStamp = T0.AddHours(6), type = EventType.BatteryLow, battery = 3.05, peak = 2.95 } });
            sensorData.AddLogfileTamper(new[] { new LogTamperEvent { timeStamp = T0.AddHours(7), type = EventType.LightBright, tamper = 12.5, peak = 3 } });
            sensorData.AddLogfileEnvironmentalCondition(new[] { new LogEnvironmentalCondition { timeStamp = T0.AddHours(8), type = EventType.EnvironmentalCondition, sensor = 1, temperature = 22.5, humidity = 85.5 } });
            return sensorData;
        }

        /// <summary>
        /// Treats a null list as empty, so a log that is null on one side and empty on the other
        /// still compares equal.
        /// </summary>
        private static IList<T> List<T>(IList<T> list) => list ?? new List<T>();

        [Theory]
        [InlineData(SensorType.BelmetecGlog)]
        [InlineData(SensorType.BelmetecGlog2)]
        public void PayloadWrittenBySensorDataPayloadReadsBackThroughGlogReader(SensorType sensorType)
        {
            var written = SensorWithEvents(sensorType);

            // GlogReader parses the whole payload for the same sensor type it was written for.
            var read = new GlogReader(written.GetAllPayloadBytes(true), sensorType).GetSensorData(sensorType, false);

            Assert.NotNull(read);
            // The configuration must match from both sides.
            Assert.True(read.ConfigurationEquals(written) && written.ConfigurationEquals(read));
            Assert.Equal(written.LogfileShockAndAlive, read.LogfileShockAndAlive);
            Assert.Equal(1, read.ShockEventsCount);
            // These two logs go through List, so null on one side and empty on the other still
            // pass.
            Assert.Equal(List(written.LogfileTemperature), List(read.LogfileTemperature));
            Assert.Equal(written.LogfileBattery, read.LogfileBattery);
            Assert.Equal(written.LogfileTamper, read.LogfileTamper);
            Assert.Equal(List(written.LogfileEnvironmentalCondition), List(read.LogfileEnvironmentalCondition));
            Assert.Equal(written.ShockEventDetails, read.ShockEventDetails);
            // Only start, stop and count of the log info are compared, not its size or indexes.
            Assert.Equal((written.LogFileInfo.StartTimestamp, written.LogFileInfo.StopTimestamp, written.LogFileInfo.Count),
                (read.LogFileInfo.StartTimestamp, read.LogFileInfo.StopTimestamp, read.LogFileInfo.Count));
            Assert.Equal(("12", "3456", false), (read.Tamper.DisplayPin, read.Tamper.StopPin, read.Tamper.LimitShockValuesTo16));
        }

        [Theory]
        [InlineData(SensorType.BelmetecGlog)]
        [InlineData(SensorType.BelmetecGlog2)]
        public void PayloadWithAnyOneByteChangedIsRefused(SensorType sensorType)
        {
            var payload = SensorWithEvents(sensorType).GetAllPayloadBytes(true);

            // Each byte is flipped in turn by XOR 0x20, 0x41 becoming 0x61, and every such payload
            // must make GetSensorData return null; for n bytes this parses n times, when
            // Assert.Empty enumerates the lazy Where.
            var accepted = Enumerable.Range(0, payload.Length).Where(index =>
            {
                var changed = (byte[])payload.Clone();
                changed[index] ^= 0x20;
                return new GlogReader(changed, sensorType).GetSensorData(sensorType, false) != null;
            });

            Assert.Empty(accepted);
        }

        [Fact]
        public void MergeKeepsDetailsWithoutTimestampAndTakesNewerConfigurationWithoutLogInfo()
        {
            // The two profiles differ only in start time, a day apart, and customer text.
            ISensorData Profile(DateTime time, string customerText) => SensorDataFactory.ProfileSettings(SensorType.BelmetecGlog2, time, 24, null, null,
                Guid.Empty, customerText, "Profile 1", true, 400, 20, 2.5, 'A', EN60721Class.Classification2M5, true, -10, 45, true, 80, 5, true, 0.5, 4.1, false, "12", "3456");
            var older = Profile(T0, "Older");
            var newer = Profile(T0.AddDays(1), "Newer");
            var timed = new LogShockEventDetails { timeStamp = T0.AddHours(2), value = 12.34, peakIndex = 5, x = new List<double> { 1 }, y = new List<double> { 2 }, z = new List<double> { 3 } };
            // untimed leaves timeStamp at its default value.
            var untimed = new LogShockEventDetails { value = 3.5, peakIndex = 1, x = new List<double> { 4 }, y = new List<double> { 5 }, z = new List<double> { 6 } };
            // The older reading holds both details and no log info; the newer one holds neither.
            var sensorData = new SensorData(SensorType.BelmetecGlog2, older.Info, older.Shock, older.Climate, older.Temperature,
                older.Battery, older.Tamper, older.ExtendedData, null, new[] { timed, untimed });

            sensorData.Merge(new SensorData(SensorType.BelmetecGlog2, newer.Info, newer.Shock, newer.Climate, newer.Temperature,
                newer.Battery, newer.Tamper, newer.ExtendedData));

            // After the merge the detail without a timestamp comes first, ShockDetailsCount is 1
            // although two details remain, and the customer text is the newer one.
            Assert.Equal(new[] { untimed, timed }, sensorData.ShockEventDetails);
            Assert.Equal((1, "Newer"), (sensorData.ShockDetailsCount, sensorData.Info.CustomerText));
        }
    }
}
