/*
 * Checks the phone's first screen, its menu without developer tools, and the four demo entries in
 * the data history.
 */
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class StartTests
    {
        private readonly PhoneFixture _fixture;

        public StartTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void LauncherStartsTheAppWithItsMenuAndTheDemoHistory()
        {
            // StartScreen was captured when the fixture started, so this holds whatever other
            // tests ran before.
            Assert.StartsWith("== Read sensor ==", _fixture.StartScreen);

            var menu = _fixture.Phone.Execute("menu");
            Assert.Contains("Data history (History)", menu);
            Assert.Contains("Stop sensor (StopSensor)", menu);
            // Developer Tools must not be listed until the logo taps unlock them.
            Assert.DoesNotContain("DeveloperTools", menu);

            var history = _fixture.Phone.Execute("go History");
            Assert.StartsWith("== Data history ==", history);
            foreach (var demo in new[] { "Demo G-Log |", "Demo G-Log2", "Demo MAL-015", "Demo #11-04" })
                Assert.Contains(demo, history);
        }
    }
}
