/*
 * Follows one reading through the History screen: it is read over NFC, listed, opened, shared as a
 * .glog file and swipe-deleted. The shared file must carry the same payload as the sensor file,
 * and after deletion no file named after the reading's task GUID may remain in the phone's home
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataModel.Json;
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class HistoryTests
    {
        private readonly PhoneFixture _fixture;

        public HistoryTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ReadingIsListedOpenedSharedAsGlogAndDeletedWithItsFiles()
        {
            var phone = _fixture.Phone;
            // examples/glog2.json as a sensor of its own (id, task GUID and customer text).
            var sensor = PhoneFixture.SensorFile("glog2.json", "history-glog2.json", "0A1B2C3D4E51", "0A1B2C3D4E71", "Pallet 7 Hamburg", "History pallet 71",
                "6F1C2A9E4B7D4E219A350C8D7E5F1A42", "6F1C2A9E4B7D4E219A350C1B2C3D4E71");
            phone.Execute($"nfc {sensor}");
            Assert.True(phone.Wait("0A1B2C3D4E71", TimeSpan.FromSeconds(15)));
            phone.Execute("nfc-off");

            Assert.Matches(@"- 1: .*History pallet 71 \| Read: ", phone.Execute("go History"));
            phone.Execute("pick History pallet 71");
            Assert.True(phone.Wait("toolbar: [Share] [Send email]", TimeSpan.FromSeconds(15)));
            Assert.Contains("0A1B2C3D4E71", phone.Screen());

            // The share line starts with the title, the task GUID in D format,
            // 6f1c2a9e-4b7d-4e21-9a35-0c1b2c3d4e71, with .glog.
            var shared = _fixture.Said("tap Share");
            Assert.StartsWith("[share] 6f1c2a9e-4b7d-4e21-9a35-0c1b2c3d4e71.glog: ", shared);
            // Everything after the first ": " is taken as the path of the shared file.
            var glog = shared.Substring(shared.IndexOf(": ", StringComparison.Ordinal) + 2);
            Assert.Equal(SensorDataExtensions.JsonDeserialize(File.ReadAllText(sensor)).GetAllPayloadBytes(true),
                         SensorDataExtensions.JsonDeserialize(File.ReadAllText(glog)).GetAllPayloadBytes(true));

            phone.Execute("back");
            var history = phone.Execute("swipe-delete History pallet 71");
            Assert.StartsWith("== Data history ==", history);
            Assert.DoesNotContain("History pallet 71", history);
            // The pattern covers every file named after the task GUID, whatever its extension.
            Assert.Empty(Directory.GetFiles(_fixture.Home, "6f1c2a9e-4b7d-4e21-9a35-0c1b2c3d4e71.*"));
        }
    }
}
