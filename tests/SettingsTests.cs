/*
 * Checks PublicSettings, the program's options object, and SettingFile's named settings. Options
 * are written to the registry and loaded back, versions are compared part by part, and single
 * named values are stored, read with a default and deleted.
 */
using System;
using System.Drawing;
using System.Reflection;
using Xunit;

namespace TimerStructs.Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            Device.Reset();
        }

        [Fact]
        public void SavedProgramSettingsAreTheNextLoads()
        {
            // A fresh state starts at version 1.0.0.1.
            Assert.Equal("1.0.0.1", PublicSettings.Instance.TimerVersion);
            PublicSettings.Instance.TimerVersion = "2.1.0.0";
            PublicSettings.Instance.PluginType = 1;
            PublicSettings.Instance.IsPluginBT = false;
            PublicSettings.Instance.PluginIconCustomColor = Color.FromArgb(10, 20, 30);

            PublicSettings.Instance.WriteToRegistry();
            // Clearing the private instance field makes the next Instance access load afresh. The
            // asserts below therefore read what WriteToRegistry stored, including the components
            // of the custom color.
            typeof(PublicSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal("2.1.0.0", PublicSettings.Instance.TimerVersion);
            Assert.Equal(1, PublicSettings.Instance.PluginType);
            Assert.False(PublicSettings.Instance.IsPluginBT);
            Assert.Equal(Color.FromArgb(10, 20, 30), PublicSettings.Instance.PluginIconCustomColor);
        }

        [Fact]
        public void CompareVersionDecidesOnTheFirstDifferingPart()
        {
            Assert.Equal(1, PublicSettings.CompareVersion("2.0.0.0", "1.9.9.9"));
            Assert.Equal(-1, PublicSettings.CompareVersion("1.2.9.9", "1.3.0.0"));
            Assert.Equal(1, PublicSettings.CompareVersion("1.0.3.0", "1.0.2.9"));
            Assert.Equal(-1, PublicSettings.CompareVersion("1.0.0.1", "1.0.0.2"));
            Assert.Equal(0, PublicSettings.CompareVersion("1.5.6.0", "1.5.6.0"));
        }

        [Fact]
        public void CompareVersionWithAMissingOrMalformedVersion()
        {
            // A null or empty version counts as the lower one. A version with three parts, or with
            // a part that is not a number, makes the result 0 either way.
            Assert.Equal(-1, PublicSettings.CompareVersion(null, "1.0.0.0"));
            Assert.Equal(1, PublicSettings.CompareVersion("1.0.0.0", ""));
            Assert.Equal(0, PublicSettings.CompareVersion("1.0.8", "2.0.0.0"));
            Assert.Equal(0, PublicSettings.CompareVersion("2.0.0.0", "1.a.0.0"));
        }

        [Fact]
        public void NamedSettingsAreStoredReadAndDeleted()
        {
            // A name that was never stored yields the given default.
            Assert.Equal("none", SettingFile.GetSettingString("Name", "none"));
            SettingFile.SetSettingString("Name", "value");
            SettingFile.SetSettingInt("Count", 42);
            SettingFile.SetSettingString("Flag", "True");

            Assert.Equal("value", SettingFile.GetSettingString("Name", "none"));
            Assert.Equal(42, SettingFile.GetSettingInt("Count", 0));
            // The bool reader accepts the text True stored as a string.
            Assert.True(SettingFile.GetSettingBool("Flag", false));
            // DeleteSetting reports success and removes only the named value.
            Assert.True(SettingFile.DeleteSetting("Name"));
            Assert.Equal("none", SettingFile.GetSettingString("Name", "none"));
            Assert.Equal(42, SettingFile.GetSettingInt("Count", 0));
        }
    }
}
