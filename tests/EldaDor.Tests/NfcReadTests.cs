/*
 * Reads two example sensor files over NFC. The first is a running sensor: its details open on the
 * Summary tab, and only the right PIN reveals the event tabs and the shock list. The second is a
 * sensor in delivery condition, which opens its own page. Each file is an example with its id,
 * task GUID and customer text replaced, so the readings belong to this test. The test switches NFC
 * off between tags and finishes on Read sensor, because the collection shares one phone.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace EldaDor.Tests
{
    /// <summary>
    /// The "phone" collection gives every test class the same PhoneFixture, and xUnit runs tests in
    /// one collection one after another rather than in parallel.
    /// </summary>
    [Collection("phone")]
    public class NfcReadTests
    {
        private readonly PhoneFixture _fixture;

        public NfcReadTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>An example sensor file as a sensor of its own: id, task GUID and customer text end in the given digits.</summary>
        private static string Sensor(string example, string id, string digits) =>
            PhoneFixture.SensorFile(example, example, id, "0A1B2C3D4E" + digits, "Pallet 7 Hamburg", "NFC pallet " + digits,
                "6F1C2A9E4B7D4E219A350C8D7E5F1A42", "6F1C2A9E4B7D4E219A350C8D7E5F1A" + digits);

        /// <summary>
        /// Asserts that tapping Status opens the PIN popup, types the PIN, and returns the screen
        /// shown after OK.
        /// </summary>
        private string EnterPin(string pin)
        {
            var phone = _fixture.Phone;
            Assert.Contains("== popup EnterPinPopupPage ==", phone.Execute("tap Status"));
            phone.Execute("type PIN " + pin);
            return phone.Execute("tap OK");
        }

        [Fact]
        public void ReadOpensDetailsWhosePinShowsTheEventTabsAndDeliveryConditionOpensItsPage()
        {
            var phone = _fixture.Phone;
            phone.Execute("go Read sensor");
            // With digits "81" the sensor gets id 0A1B2C3D4E81 and customer text "NFC pallet 81";
            // the last two characters of the task GUID become 81.
            phone.Execute("nfc " + Sensor("glog2.json", "0A1B2C3D4E51", "81"));
            // Waits first for the new id, then for the Send email button, so the details page has
            // finished loading; on failure the current screen is the assert message.
            Assert.True(phone.Wait("0A1B2C3D4E81", TimeSpan.FromSeconds(15)) && phone.Wait("[Send email]", TimeSpan.FromSeconds(5)), phone.Screen());
            var summary = phone.Screen();
            Assert.Contains("tabs: <Summary>\n", summary);
            Assert.Contains("Sensor ID\n  0A1B2C3D4E81\n", summary);

            // A wrong PIN closes the popup and leaves only the Summary tab.
            var locked = EnterPin("1111");
            Assert.Contains("tabs: <Summary>\n", locked);
            Assert.DoesNotContain("popup", locked);

            EnterPin("1234");
            Assert.True(phone.Wait("tabs: <Summary> [Shock events] [Climate] [Activity]", TimeSpan.FromSeconds(15)), phone.Screen());
            Assert.Contains("[image EventShockRedXl.png]\n  (3)\n", phone.Screen());
            phone.Execute("tap Shock events");
            Assert.True(phone.Wait("- 3: ", TimeSpan.FromSeconds(15)), phone.Screen());
            var shocks = phone.Screen();
            // Exactly three shock events: the third entry is listed and no fourth one appears.
            Assert.DoesNotContain("- 4: ", shocks);
            Assert.Matches(new Regex(@"web: \d{6,} chars"), shocks);
            // Ends contact with the first tag so the next nfc command counts as a new tag.
            phone.Execute("nfc-off");

            phone.Execute("nfc " + Sensor("glog2-new.json", "0A1B2C3D4E52", "82"));
            Assert.True(phone.Wait("The sensor is in delivery condition.", TimeSpan.FromSeconds(15)), phone.Screen());
            Assert.Contains("0A1B2C3D4E82", phone.Screen());
            phone.Execute("nfc-off");
            phone.Execute("go Read sensor");
        }
    }
}
