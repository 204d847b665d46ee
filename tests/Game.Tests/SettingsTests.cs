using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Settings, the full reset, autosave and decay, navigation and the old cloud conflict (jobs G1, G2, A5, A6, A2),
    /// each run from the start.
    /// </summary>
    public class SettingsTests
    {
        private const string Offline = "127.0.0.1:1";

        /// <summary>The launch up to the roster (new player, tutorial).</summary>
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";

        /// <summary>Changes a device's PlayerPrefs value of that key (kept as "s:text").</summary>
        private static void SetPref(string device, string key, string from, string to)
        {
            string file = Path.Combine(device, "PlayerPrefs.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"" + key + "\": \"" + from + "\"", "\"" + key + "\": \"" + to + "\""));
        }

        [Fact]
        public void NgSettingsSaveTheSlidersAndCopyTheIdAndTheNextLaunchShowsThem()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, Launch + "tap SETTINGS\nframes 3\nslide Music 0\nslide ChildLock 1\n"
                + "call SettingsPage ButtonEvent_CopyIDToClipboard\nquit\n", "--server", Offline);

            string id = StartRunner.Pref(device, "AnonymousIdentifier");
            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/FuzzNetID: ID: " + id, output);
            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/ChildLock/Description: Child lock is on.", output);
            Assert.Contains("UniClipboard: copied \"" + id + "\"", output);
            Assert.Equal("False", StartRunner.Pref(device, "MusicActive"));
            Assert.Equal("True", StartRunner.Pref(device, "ChildLockActive"));

            // A player past the tutorial keeps the choices (one still in it starts again from the defaults).
            SetPref(device, "TutorialComplete", "s:False", "s:True");
            string second = StartRunner.Run(device, Launch + "tap SETTINGS\nframes 3\nquit\n", "--server", Offline);

            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/ChildLock/Description: Child lock is on.", second);
            Assert.Equal("False", StartRunner.Pref(device, "MusicActive"));
        }

        [Fact]
        public void SfOptionsPanelShowsTheMuteChildLockAndQualityChoices()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "wait 3\nflash MenuBarButtonPressed Settings\nflash SetOptionsPanel popup false\n"
                + "flash SetMuteFlag true\nflash SetChildLock true\nflash SetHighQuality false\nflash RequestMainSettings\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            int opened = output.IndexOf("flash> ShowSettingsPopup(NO)");
            Assert.True(opened >= 0);
            int shown = output.IndexOf("flash> SetMuteState(false)", opened);
            Assert.True(shown > 0);
            // The quality override makes PhoneOptimizer treat the device as slow; the panel shows the new choices.
            int again = output.IndexOf("Slow device detect: True    override? 1", shown);
            Assert.True(again > 0);
            Assert.Contains("flash> SetHighQualityState(false)", output.Substring(again));
            Assert.Contains("flash> SetChildLockState(true)", output.Substring(again));
            Assert.Contains("flash> SetMuteState(true)", output.Substring(again));
        }
    }
}
