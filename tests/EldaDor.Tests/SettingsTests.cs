/*
 * Covers settings and developer tools on the shared phone. Email recipients typed with mixed
 * separators are normalised, used as the readings email's recipients, and still present after a
 * second phone process starts on the same home. Seven logo taps unlock Developer Tools until the
 * app sleeps, and those tools can list and delete the app's log file. A helper taps the logo and
 * collects what the phone says; tests that unlock the tools sleep and resume afterwards so other
 * tests see the normal menu.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace EldaDor.Tests
{
    [Collection("phone")]
    public class SettingsTests
    {
        private readonly PhoneFixture _fixture;

        public SettingsTests(PhoneFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>Unlocks the developer tools with seven quick taps on the About logo.</summary>
        private string TapLogoSevenTimes()
        {
            _fixture.Phone.Execute("go About");
            // Each tap goes through Said, so the result joins what the phone said on all seven
            // taps, for example the vibration.
            return String.Concat(Enumerable.Range(0, 7).Select(_ => _fixture.Said("tap BelmetecGlog")));
        }

        [Fact]
        public void RecipientsAreNormalisedUsedByTheReadingsEmailAndKeptOverARestart()
        {
            _fixture.Phone.Execute("go Settings");
            _fixture.Phone.Execute("tap ButtonEdit");
            // Commas, semicolons, spaces, a tab and doubled or trailing separators must all
            // collapse into three addresses.
            _fixture.Phone.Execute("type 1 ,a@example.org;; b@example.org ,\tc@example.org;");
            // The screen shows the addresses joined by "; ", with no empty entries.
            Assert.Contains("a@example.org; b@example.org; c@example.org", _fixture.Phone.Execute("tap OK"));

            // examples/glog2.json as a sensor of its own (id and task GUID), so the reading is this test's.
            var sensor = PhoneFixture.SensorFile("glog2.json", "settings-glog2.json", "0A1B2C3D4E51", "0A1B2C3D4E61",
                "6F1C2A9E4B7D4E219A350C8D7E5F1A42", "6F1C2A9E4B7D4E219A350C1B2C3D4E61");
            _fixture.Phone.Execute($"nfc {sensor}");
            Assert.True(_fixture.Phone.Wait("0A1B2C3D4E61", TimeSpan.FromSeconds(15)));
            // The email joins the same recipients with ", " instead.
            Assert.Contains("[email] to: a@example.org, b@example.org, c@example.org;", _fixture.Said("tap Send email"));
            _fixture.Phone.Execute("back");

            // The app keeps its services once per process: a restart is a second phone process on the same home.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", typeof(Phone.Phone).Assembly.Location)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["ELDADOR_HOME"] = _fixture.Home }
            };
            using var restarted = Process.Start(start);
            // The trailing quit ends the process, so ReadToEnd returns and WaitForExit can
            // succeed.
            restarted.StandardInput.Write("go Settings\nquit\n");
            restarted.StandardInput.Close();
            var output = restarted.StandardOutput.ReadToEnd();
            Assert.True(restarted.WaitForExit(60000));
            // Searches only from the last Settings screen, so earlier output cannot satisfy the
            // check.
            Assert.Contains("Email addresses\n  a@example.org; b@example.org; c@example.org\n", output.Substring(output.LastIndexOf("== Settings ==")));
        }

        [Fact]
        public void SevenQuickLogoTapsShowTheDeveloperToolsUntilTheAppSleeps()
        {
            Assert.Contains("[vibrate]", TapLogoSevenTimes());
            Assert.Contains("Developer Tools (DeveloperTools)", _fixture.Phone.Execute("menu"));

            // Sleeping and resuming locks the tools again, which the menu then shows.
            _fixture.Phone.Execute("sleep");
            _fixture.Phone.Execute("resume");
            Assert.DoesNotContain("DeveloperTools", _fixture.Phone.Execute("menu"));
        }

        [Fact]
        public void DeveloperToolsListAndDeleteTheAppsLogFile()
        {
            // Single throws unless exactly one log file holds "App('".
            var log = Directory.GetFiles(Path.Combine(_fixture.Home, "logs"), "*.txt").Single(file => File.ReadAllText(file).Contains("App('"));
            var name = Path.GetFileNameWithoutExtension(log);
            TapLogoSevenTimes();
            Assert.Contains($"{name} | {log}", _fixture.Phone.Execute("go DeveloperTools"));

            Assert.DoesNotContain(name, _fixture.Phone.Execute($"swipe-delete {name}"));
            // Passes if the file is gone or no longer holds the app's entries.
            Assert.False(File.Exists(log) && File.ReadAllText(log).Contains("App('"));

            // Sleep and resume lock the developer tools again for the tests that follow.
            _fixture.Phone.Execute("sleep");
            _fixture.Phone.Execute("resume");
        }
    }
}
