/*
 * Activates a sensor found over BLE with a profile QR code, a typed sensor ID and a usage text. It
 * then reads the sensor's payload back and compares it with the profile, and finds the usage
 * record stored in the home's SQLite database. A second test shows that a QR code with a corrupted
 * check is refused and the scan page stays open. The ScanProfile helper opens the scan page and
 * passes the QR text to the camera.
 */
using System;
using System.IO;
using System.Linq;
using DataModel.Glog;
using DataModel.Json;
using EldaDor.Models;
using EldaDor.Services;
using SQLite;
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class WriteSensorTests
    {
        private readonly PhoneFixture _fixture;
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a folder of its own.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("eldador-write-").FullName;

        public WriteSensorTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>Goes to the activation and shows the profile QR code to the camera.</summary>
        private string ScanProfile(string qrText)
        {
            var phone = _fixture.Phone;
            phone.Execute("go Activate sensor");
            Assert.Contains("== Scan profile settings ==", phone.Execute("tap Start"));
            return phone.Execute("scan " + qrText);
        }

        [Fact]
        public void ProfileSensorIdAndUsageActivateASensorInRange()
        {
            var phone = _fixture.Phone;
            var list = Path.Combine(_folder, "new.json");
            // Wraps the delivery-condition example, with its id replaced, in a one-sensor list for
            // the ble command.
            File.WriteAllText(list, "{\"sensors\":[{\"data\":" + PhoneFixture.Example("glog2-new.json", "0A1B2C3D4E52", "0C1B2C3D4E81") + "}]}");
            phone.Execute("ble " + list);
            var qrText = PhoneFixture.Example("profile-glog2.txt");

            Assert.Contains("== Scan sensor ID ==", ScanProfile(qrText));
            // The ID is typed in lower case, but the sensor is later found as 0C1B2C3D4E81, so the
            // app must match it without regard to case.
            phone.Execute("type Sensor ID 0c1b2c3d4e81");
            Assert.Contains("Transport 3g", phone.Execute("tap NextStepGreen.png"));
            phone.Execute("type Usage Write pallet 81");
            phone.Execute("tap Complete activation");
            Assert.True(phone.Wait("The sensor was activated.", TimeSpan.FromSeconds(15)), phone.Screen());
            phone.Execute("answer OK");

            var profile = SensorDataFactory.ProfileFromQrCode(qrText, new Md5HashAlgorithm());
            // Single fails unless exactly one sensor in range has this id.
            var sensor = Phone.Sensors.InRange.Single(inRange => inRange.SensorId == "0C1B2C3D4E81").Data;
            // Decodes the sensor's current payload the same way a read would.
            var readBack = new GlogReader(sensor.GetAllPayloadBytes(true), sensor.SensorType).GetSensorData(sensor.SensorType, true);
            Assert.False(readBack.IsInDeliveryCondition);
            Assert.Equal("Write pallet 81", readBack.Info.CustomerText);
            Assert.Equal(profile.Info.ProfileName, readBack.Info.ProfileName);
            Assert.True(profile.Shock.ConfigurationEquals(readBack.Shock));
            Assert.True(profile.Climate.ConfigurationEquals(readBack.Climate));
            // The written timestamp must lie within five minutes of the test's UTC clock.
            Assert.True(Math.Abs((readBack.Info.Timestamp - DateTime.UtcNow).TotalMinutes) < 5);

            // The app stores the record without waiting for the database.
            using var usage = new SQLiteConnection(Path.Combine(_fixture.Home, "belmetec-usage.db"));
            UsageRecord record = null;
            // Polls up to 50 times at 100 ms, about five seconds, until a row with the sensor's
            // system GUID appears.
            for (var tries = 0; record == null && tries < 50; tries++, System.Threading.Thread.Sleep(100))
                record = usage.Table<UsageRecord>().ToList().SingleOrDefault(row => row.GuidD == readBack.Info.SystemGuidD);
            Assert.NotNull(record);
            // The stored payload is base64; decoding it must give the same customer text as the
            // sensor.
            var stored = new GlogReader(Convert.FromBase64String(record.Base64Payload), sensor.SensorType).GetSensorData(sensor.SensorType, true);
            Assert.Equal("Write pallet 81", stored.Info.CustomerText);
        }

        [Fact]
        public void QrCodeWithAWrongCheckIsRefused()
        {
            var phone = _fixture.Phone;
            var said = "";
            Action<string> listen = text => said += text + "\n";
            phone.Said += listen;
            // Putting "x" before the check value makes the check fail while the rest of the
            // profile stays the same.
            var screen = ScanProfile(PhoneFixture.Example("profile-glog2.txt").Replace("\"Check\":\"", "\"Check\":\"x"));
            phone.Said -= listen;

            Assert.Contains("[toast] The QR code holds no valid profile.", said);
            Assert.Contains("== Scan profile settings ==", screen);
            // Leaves the scan page so the next test starts elsewhere.
            phone.Execute("back");
        }
    }
}
