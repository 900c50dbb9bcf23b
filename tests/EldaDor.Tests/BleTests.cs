/*
 * Drives the simulated phone through Bluetooth searches: each test writes a JSON list of sensors
 * in radio range, hands it to the phone with the ble command, and checks the screens the app
 * shows. Sensor turns an example reading into one more sensor, and InRange wraps such readings
 * with their signal, climate and battery values into the list file. The tests share one
 * PhoneFixture through the "phone" collection, so the phone keeps its state, screen and sensors
 * from one test to the next, and the one sensor setting a test changes is set back before it ends.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class BleTests
    {
        private readonly PhoneFixture _fixture;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes its lists into a fresh
        /// temporary folder whose name starts with eldador-ble-.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("eldador-ble-").FullName;

        /// <summary>
        /// The fixture comes from the "phone" collection and is shared with the other classes in
        /// it; the constructor only keeps it.
        /// </summary>
        public BleTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>examples/glog2.json as another running sensor: its own id, task GUID and customer text.</summary>
        private static string Sensor(string id, string text) =>
            PhoneFixture.Example("glog2.json", "0A1B2C3D4E51", id, "Pallet 7 Hamburg", text, "6F1C2A9E4B7D4E219A350C8D7E5F1A42", "6F1C2A9E4B7D4E219A35BB" + id[2..]);

        /// <summary>A `ble` list: each sensor as (data, rssi, temperature, humidity, battery).</summary>
        private string InRange(string name, params (string data, int rssi, double temperature, double humidity, int battery)[] sensors)
        {
            var file = Path.Combine(_folder, name);
            // Each reading is spliced in unquoted, so data must already be JSON text;
            // FormattableString.Invariant keeps 21.5 as 21.5 under a culture such as de-DE, where
            // it would print as 21,5 and break the JSON.
            File.WriteAllText(file, "{\"sensors\":[" + String.Join(",", sensors.Select(sensor => FormattableString.Invariant(
                $"{{\"data\":{sensor.data},\"rssi\":{sensor.rssi},\"temperature\":{sensor.temperature},\"humidity\":{sensor.humidity},\"battery\":{sensor.battery}}}"))) + "]}");
            return file;
        }

        /// <summary>Starts a search and waits until the list says how many of the sensors found are marked.</summary>
        private string Search(string marked)
        {
            var phone = _fixture.Phone;
            phone.Execute("go Read sensor");
            phone.Execute("tap Start search");
            // The screen goes into the failure message, so a timeout shows what the phone
            // displayed instead of the expected count.
            Assert.True(phone.Wait(marked, TimeSpan.FromSeconds(15)), phone.Screen());
            return phone.Screen();
        }

        [Fact]
        public void SearchFindsTwoSensorsAndReadingOneStoresAndOpensIt()
        {
            var phone = _fixture.Phone;
            // Sensor 61 advertises at -60 and sensor 62 at -70; both must be marked, and each
            // label takes the form "customer text | Sensor ID: id".
            phone.Execute("ble " + InRange("two.json", (Sensor("0B1B2C3D4E61", "BLE pallet 61"), -60, 20, 40, 90), (Sensor("0B1B2C3D4E62", "BLE pallet 62"), -70, 20, 40, 90)));
            var list = Search("2 of 2 sensors marked");
            Assert.Contains("BLE pallet 61 | Sensor ID: 0B1B2C3D4E61", list);
            Assert.Contains("BLE pallet 62 | Sensor ID: 0B1B2C3D4E62", list);

            phone.Execute("pick BLE pallet 62");
            Assert.True(phone.Wait("== Sensor data ==", TimeSpan.FromSeconds(15)));
            Assert.True(phone.Wait("0B1B2C3D4E62", TimeSpan.FromSeconds(5)));
            // No "popup" on the screen means the read ended without a dialog.
            Assert.DoesNotContain("popup", phone.Screen());
            // Only the picked sensor is read: History gains BLE pallet 62 and not 61, although
            // both were marked.
            var history = phone.Execute("go History");
            Assert.Contains("BLE pallet 62 | Read:", history);
            Assert.DoesNotContain("BLE pallet 61", history);
        }

        [Fact]
        public void SensorThatStopsAnsweringMidReadIsReportedAndNotStored()
        {
            var phone = _fixture.Phone;
            phone.Execute("ble " + InRange("silent.json", (Sensor("0B1B2C3D4E63", "BLE pallet 63"), -60, 20, 40, 90)));
            // Single fails unless exactly one sensor is in range, the one from the list just
            // given.
            var sensor = Phone.Sensors.InRange.Single();
            // From 100 bytes on the simulated sensor answers no more, so the read stops partway;
            // the finally block sets it back to null so the sensor answers in full for later tests
            // sharing the phone.
            sensor.AnswersStopAfterBytes = 100;
            try
            {
                Search("1 of 1 sensor marked");
                phone.Execute("pick BLE pallet 63");
                Assert.True(phone.Wait("No valid data received from sensor 0B1B2C3D4E63.", TimeSpan.FromSeconds(20)));
                // Confirming the error must leave no further popup, and the failed read must not
                // reach History.
                Assert.DoesNotContain("popup", phone.Execute("answer OK"));
                Assert.DoesNotContain("BLE pallet 63", phone.Execute("go History"));
            }
            finally
            {
                sensor.AnswersStopAfterBytes = null;
            }
        }

        [Fact]
        public void LiveViewShowsTheAdvertisedValuesAndThenTheChangedOnes()
        {
            var phone = _fixture.Phone;
            var data = Sensor("0B1B2C3D4E64", "BLE pallet 64");
            phone.Execute("ble " + InRange("live.json", (data, -61, 21.5, 40, 80)));
            phone.Execute("go Live view");
            // Temperature and humidity show with one decimal: 21.5 stays 21.5 and 40 becomes 40.0
            // %rH, while battery and RSSI stay whole numbers.
            Assert.True(phone.Wait("BLE pallet 64 | Sensor ID: 0B1B2C3D4E64 | 21.5 °C | 40.0 %rH | 80 % | RSSI=-61", TimeSpan.FromSeconds(10)));

            // The same reading with advertised values of 24 °C, 55 %rH and 60 % battery replaces
            // the list; sensor ID and RSSI stay as they were.
            phone.Execute("ble " + InRange("changed.json", (data, -61, 24, 55, 60)));
            // The live view's scan ends after 2.7 s; a new search picks up what the sensor advertises then.
            if (phone.Screen().Contains("[Start search]"))
                phone.Execute("tap Start search");
            // 24 and 55 must now appear as 24.0 and 55.0, within 10 s.
            Assert.True(phone.Wait("BLE pallet 64 | Sensor ID: 0B1B2C3D4E64 | 24.0 °C | 55.0 %rH | 60 % | RSSI=-61", TimeSpan.FromSeconds(10)));
        }
    }
}
