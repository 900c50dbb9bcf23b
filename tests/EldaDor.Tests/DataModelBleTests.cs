/*
 * Round-trips Bluetooth advertisement data through ToManufacturerData and TryParse, and checks how
 * Addresses splits and joins e-mail address lists.
 */
using System;
using System.Linq;
using DataModel;
using DataModel.Ble;
using DataModel.Email;
using Xunit;

namespace EldaDor.Tests
{
    public class DataModelBleTests
    {
        [Fact]
        public void AdvertisementBytesParseIntoTheValuesTheyWereBuiltFrom()
        {
            var built = new ExtendedAdvertisementData
            {
                BleCommunicationIsActive = true,
                Events = AdvertisedEvents.Shock | AdvertisedEvents.Humidity,
                FirmwareRelease = 611,
                LastReadTime = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc),
                Temperature = -12.3,
                Humidity = 45.6,
                RemainingBatteryLevelInPercent = 87
            };
            var bytes = ExtendedAdvertisementData.ToManufacturerData("0A1B2C3D4E5F", SensorType.BelmetecGlog2, built);

            // Every built value must come back; temperature and humidity are compared to six
            // decimal places only.
            Assert.True(ExtendedAdvertisementData.TryParse(bytes, out var sensorId, out var sensorType, out var parsed));
            Assert.Equal("0A1B2C3D4E5F", sensorId);
            Assert.Equal(SensorType.BelmetecGlog2, sensorType);
            Assert.True(parsed.BleCommunicationIsActive);
            Assert.Equal("Shock, Humidity", parsed.EventsString);
            Assert.Equal(611, parsed.FirmwareRelease);
            Assert.Equal(built.LastReadTime, parsed.LastReadTime);
            Assert.Equal(-12.3, parsed.Temperature, 6);
            Assert.Equal(45.6, parsed.Humidity, 6);
            Assert.Equal(87, parsed.RemainingBatteryLevelInPercent);

            // Cut to BaseLength, the bytes still parse and give the sensor ID, but carry no
            // extended data, so parsed is null.
            Assert.True(ExtendedAdvertisementData.TryParse(bytes.Take(ExtendedAdvertisementData.BaseLength).ToArray(), out sensorId, out _, out parsed));
            Assert.Equal("0A1B2C3D4E5F", sensorId);
            Assert.Null(parsed);
            // With the first byte set to zero the same bytes no longer parse at all.
            bytes[0] = 0;
            Assert.False(ExtendedAdvertisementData.TryParse(bytes, out _, out _, out _));
        }

        [Fact]
        public void AddressesDropEmptyAndRepeatedSeparatorsAndRoundTrip()
        {
            // Semicolons, commas, spaces and line breaks all separate addresses, and empty pieces
            // between them are dropped: this input gives three addresses.
            var list = Addresses.ToStringList(" ;a@b.de,, c@d.de ;\n; e@f.de; ").ToList();
            Assert.Equal(new[] { "a@b.de", "c@d.de", "e@f.de" }, list);
            // Joining and splitting again gives the same list; separators alone give no addresses,
            // and null joins to an empty string.
            var text = Addresses.ToString(list);
            Assert.Equal(list, Addresses.ToStringList(text));
            Assert.Empty(Addresses.ToStringList(";; ,"));
            Assert.Equal(string.Empty, Addresses.ToString(Addresses.ToStringList(null)));
        }
    }
}
