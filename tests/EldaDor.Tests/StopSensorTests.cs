/*
 * Stops a sensor over NFC. An empty Stop PIN disables the button, a wrong PIN gives a toast and
 * leaves the tag's bytes unchanged, and the right PIN writes a stop configuration. A separate NFC
 * reader reads that configuration back from the tag file and checks it. Reading the sensor
 * afterwards shows its recording as stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DataModel;
using DataModel.Enums;
using DataModel.Glog;
using Plugin.Nfc;
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class StopSensorTests
    {
        private readonly PhoneFixture _fixture;

        public StopSensorTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void RightStopPinWritesTheStopConfigurationAndWrongPinLeavesTheTag()
        {
            var phone = _fixture.Phone;
            var said = new List<string>();
            // Collects toasts and other speech for the whole test, and unsubscribes at the end.
            phone.Said += said.Add;
            var sensor = PhoneFixture.SensorFile("glog2.json", "stop-sensor.json", "0A1B2C3D4E51", "0A1B2C3D4E91");
            var tag = Phone.Sensors.TagFile(sensor);
            // Keeps the tag's bytes so the test can show that the wrong PIN wrote nothing.
            var running = File.ReadAllBytes(tag);

            phone.Execute("go StopSensor");
            // With no PIN typed, the Stop sensor button stays disabled.
            Assert.Contains("[Stop sensor] (disabled)", phone.Execute("type Stop PIN"));
            phone.Execute("type Stop PIN 1111");
            Assert.Contains("== popup StopSensorPopupPage ==", phone.Execute("tap Stop sensor"));
            var refused = phone.Execute("nfc " + sensor);
            phone.Execute("nfc-off");
            Assert.Contains("[toast] The PIN is invalid.", said);
            Assert.DoesNotContain("popup", refused);
            Assert.Equal(running, File.ReadAllBytes(tag));

            phone.Execute("type Stop PIN 4321");
            phone.Execute("tap Stop sensor");
            phone.Execute("nfc " + sensor);
            Assert.True(phone.Wait("Remove the phone from the sensor.", TimeSpan.FromSeconds(15)), phone.Screen());
            byte[] written = null;
            // A second NFC implementation reads the tag file the phone has just written and hands
            // over the first record's payload.
            var reader = new NfcImplementation();
            reader.TagDiscovered += info => written = info.Records[0].NdefPayload;
            reader.TagEntered(tag);
            var stop = new GlogReader(written, SensorType.BelmetecGlog2).GetSensorData(SensorType.BelmetecGlog2, true);
            Assert.True(stop.Shock.PowerDown);
            // The written configuration must set exactly the forced start and forced stop flags.
            Assert.Equal(InfoWriteFlags.ForcedStartTime | InfoWriteFlags.ForcedStopTime, stop.Info.Raw.infoWriteMask);
            phone.Execute("nfc-off");
            Assert.True(phone.Wait("The sensor was stopped.", TimeSpan.FromSeconds(15)), phone.Screen());
            // Waits until the popup closes before leaving the page.
            Assert.True(SpinWait.SpinUntil(() => !phone.Screen().Contains("popup"), TimeSpan.FromSeconds(15)), phone.Screen());

            phone.Execute("go Read sensor");
            phone.Execute("nfc " + sensor);
            // Reading the tag again shows that the stop configuration took effect.
            Assert.True(phone.Wait("Recording\n  Stopped\n", TimeSpan.FromSeconds(15)), phone.Screen());
            Assert.Contains("0A1B2C3D4E91", phone.Screen());
            phone.Execute("nfc-off");
            phone.Execute("go Read sensor");
            phone.Said -= said.Add;
        }
    }
}
