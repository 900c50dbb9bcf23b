/*
 * Checks that readings of a sensor whose data carries a cloud customer id reach the WebDAV server,
 * by reading the sensor over NFC at a set GPS position and then fetching the expected file over
 * plain HTTP. The file's URL is CloudServer, the customer folder and the reading's task GUID in D
 * format with .glog appended. One test builds the expected upload bytes itself with UploadWriter
 * and compares them byte for byte, one points the app at a refusing path to see the upload wait
 * and then land after a resume, and one follows the upload with a factory reset and a new search.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using DataModel;
using DataModel.Cloud;
using DataModel.Json;
using EldaDor.Services;
using Xamarin.Essentials;
using Xunit;

namespace EldaDor.Tests
{
    /// <summary>Uploads to the WebDAV server at PhoneFixture.CloudServer: ELDADOR_WEBDAV, else the nginx the fixture starts.</summary>
    [Collection("phone")]
    public class CloudTests
    {
        private const string CustomerFolder = "/users/share-2963/Customer/A/";
        /// <summary>
        /// One HttpClient serves every request of the class; Get blocks on each call with
        /// GetAwaiter().GetResult(), as the test methods are not async.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly PhoneFixture _fixture;
        private readonly string _folder = Directory.CreateTempSubdirectory("eldador-cloud-").FullName;

        public CloudTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>examples/glog2-cloud.json (cloud customer id "A") as a sensor of its own: id and task GUID.</summary>
        private static string CloudSensor(string id) =>
            PhoneFixture.SensorFile("glog2-cloud.json", id + ".json", "0A1B2C3D4E53", id, "3B8E5D21C6A94F0B8E7D2C1A5F3E9B60", "3B8E5D21C6A94F0B8E7D" + id);

        /// <summary>
        /// Gives the D-format name of a sensor's task GUID: for 0C1B2C3D4E71 the 32 hex digits
        /// 3B8E5D21C6A94F0B8E7D0C1B2C3D4E71 become 3b8e5d21-c6a9-4f0b-8e7d-0c1b2c3d4e71.
        /// </summary>
        private static string GuidD(string id) => Guid.Parse("3B8E5D21C6A94F0B8E7D" + id).ToString();

        /// <summary>
        /// Returns the body only for 200 OK and null for any other status, so a missing file reads
        /// as null; the response is disposed once the body is read.
        /// </summary>
        private static byte[] Get(string url)
        {
            using (var response = Http.GetAsync(url).GetAwaiter().GetResult())
                return response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult() : null;
        }

        /// <summary>
        /// Reads the sensor file over NFC at 53.0793, 8.8017 and waits up to 20 s for the screen to
        /// show that position with six decimals.
        /// </summary>
        private string ReadWithPosition(string sensorFile)
        {
            var phone = _fixture.Phone;
            phone.Execute("go Read sensor");
            phone.Execute("gps 53.0793 8.8017");
            phone.Execute("nfc " + sensorFile);
            var located = phone.Wait("LAT=53.079300 LON=8.801700", TimeSpan.FromSeconds(20));
            // The tag is taken away before the assert, so a failed wait does not leave it present
            // for the next test.
            phone.Execute("nfc-off");
            Assert.True(located, phone.Screen());
            return phone.Screen();
        }

        [Fact]
        public void ReadingWithCloudCustomerIdLandsOnServerAsUploadBodyAndIsMarkedUploaded()
        {
            var file = CloudSensor("0C1B2C3D4E71");
            ReadWithPosition(file);
            Assert.True(_fixture.Phone.Wait("Uploaded to the cloud", TimeSpan.FromSeconds(20)), _fixture.Phone.Screen());

            // The expected .glog is built here the same way: an upload header with the position,
            // the sensor file's payload and the record type for its sensor type, written with an
            // MD5 hash algorithm.
            var data = SensorDataExtensions.JsonDeserialize(File.ReadAllText(file));
            var writer = new UploadWriter(new Md5HashAlgorithm());
            writer.WriteData(new GlogUpload { LocationLatitude = 53.0793, LocationLongitude = 8.8017 }, data.GetAllPayloadBytes(true), SensorTypes.GetRecordTypeAsByteArray(data.SensorType));
            var url = PhoneFixture.CloudServer + CustomerFolder + GuidD("0C1B2C3D4E71") + ".glog";
            byte[] uploaded = null;
            // Polls up to 50 times, 200 ms apart, about 10 s in all, until the server holds
            // exactly those bytes; uploaded starts as null and a missing file gives null, and both
            // compare as an empty array.
            for (var tries = 0; tries < 50 && !writer.FullByteBuffer().SequenceEqual(uploaded ?? new byte[0]); tries++, Thread.Sleep(200))
                uploaded = Get(url);
            Assert.Equal(writer.FullByteBuffer(), uploaded);
            // Nothing may be found under the .glog-temp name once the upload is done.
            Assert.Null(Get(url + "-temp"));
        }

        [Fact]
        public void RefusedUploadLeavesReadingWaitingUntilServerTakesIt()
        {
            var phone = _fixture.Phone;
            // The app takes its server from the cloud_server preference; the /readonly path on the
            // same server refuses the upload, and the finally block restores the server even when
            // an assert fails.
            Preferences.Set("cloud_server", PhoneFixture.CloudServer + "/readonly");
            try
            {
                ReadWithPosition(CloudSensor("0C1B2C3D4E72"));
                // After two seconds the reading must show as pending and its file must be absent
                // from the server.
                Thread.Sleep(2000);
                Assert.Contains("Cloud upload pending", phone.Screen());
                Assert.Null(Get(PhoneFixture.CloudServer + CustomerFolder + GuidD("0C1B2C3D4E72") + ".glog"));
            }
            finally
            {
                Preferences.Set("cloud_server", PhoneFixture.CloudServer);
            }

            // After sleep and resume the waiting reading must reach the restored server within 20
            // s.
            phone.Execute("sleep");
            phone.Execute("resume");
            Assert.True(phone.Wait("Uploaded to the cloud", TimeSpan.FromSeconds(20)), phone.Screen());
            Assert.NotNull(Get(PhoneFixture.CloudServer + CustomerFolder + GuidD("0C1B2C3D4E72") + ".glog"));
        }

        [Fact]
        public void FactoryResetAfterUploadPutsSensorInDeliveryCondition()
        {
            var phone = _fixture.Phone;
            var file = CloudSensor("0C1B2C3D4E73");
            var list = Path.Combine(_folder, "in-range.json");
            // The sensor's own JSON goes into a ble list with RSSI -58, so the same sensor is also
            // in Bluetooth range for the reset and the search that follow.
            File.WriteAllText(list, "{\"sensors\":[{\"data\":" + File.ReadAllText(file) + ",\"rssi\":-58,\"temperature\":20.5,\"humidity\":45,\"battery\":90}]}");
            phone.Execute("ble " + list);
            ReadWithPosition(file);
            Assert.True(phone.Wait("Uploaded to the cloud", TimeSpan.FromSeconds(20)), phone.Screen());

            Assert.Contains("Reset the sensor to delivery condition?", phone.Execute("tap Factory reset"));
            // Back closes the confirmation without resetting, and a second tap brings it up again.
            Assert.DoesNotContain("Reset the sensor to delivery condition?", phone.Execute("back"));
            Assert.Contains("Reset the sensor to delivery condition?", phone.Execute("tap Factory reset"));
            phone.Execute("tap Reset");
            Assert.True(phone.Wait("The sensor was reset to delivery condition.", TimeSpan.FromSeconds(20)), phone.Screen());
            phone.Execute("answer OK");

            phone.Execute("go Read sensor");
            phone.Execute("tap Start search");
            Assert.True(phone.Wait("1 of 1 sensor marked", TimeSpan.FromSeconds(15)), phone.Screen());
            // Reading the sensor again after the reset must report delivery condition for the same
            // sensor ID.
            phone.Execute("tap Read marked");
            Assert.True(phone.Wait("The sensor is in delivery condition.", TimeSpan.FromSeconds(15)), phone.Screen());
            Assert.Contains("0C1B2C3D4E73", phone.Screen());
        }
    }
}
