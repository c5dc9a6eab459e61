/*
 * Runs HartUipSettings and XmlFileSettingsSource against a settings file in a fresh temporary
 * folder. A missing file reads as the defaults, and saved values come back through a second
 * settings object. Enum and custom values round-trip, and a truncated file falls back to the
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class SettingsTests : IDisposable
    {
        // The settings file of a test, deleted afterwards.
        private readonly string file = Path.Combine(Path.GetTempPath(), "SettingsTests_" + Guid.NewGuid().ToString("N"), "Settings.xml");

        public void Dispose()
        {
            // Tests that only read never create the folder, so its existence is checked before
            // deleting.
            if (Directory.Exists(Path.GetDirectoryName(this.file)))
            {
                Directory.Delete(Path.GetDirectoryName(this.file), true);
            }
        }

        public class SampleSetting { public string Name; public double Value; }

        [Fact]
        public void EmptySourceGivesTheDefaults()
        {
            var settings = new HartUipSettings(new XmlFileSettingsSource(this.file));
            // A file that does not exist is not an error, and every setting keeps its default.
            Assert.Equal(FileCheckState.Ok, settings.ReadSettingsCheckFile());
            Assert.Equal((41u, 10u, 72u), (settings.LengthUnit, settings.TemperatureUnit, settings.MaxHartQueryLength));
            Assert.Equal(("en", 0.25, false), (settings.LanguageCode, settings.PlaybackSpeed, settings.ShowAllVariables));
        }

        [Theory]
        [InlineData("")]
        [InlineData("de-DE")]
        public void SavedSettingsAreReadBack(string culture)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            // The empty name is the invariant culture; de-DE writes decimals with a comma, so 1.5
            // has to come back under both. The previous culture is restored in finally so the
            // change does not outlast the test.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                var source = new XmlFileSettingsSource(this.file);
                var saved = new HartUipSettings(source) { LanguageCode = "de", LengthUnit = 44, PlaybackSpeed = 1.5, ShowAllVariables = true, MaxHartQueryLength = 100 };
                Assert.Equal(FileCheckState.Ok, saved.SaveSettingsCheckFile());
                // A fresh settings object over the same source gets the saved values through
                // ReadSettings.
                var read = new HartUipSettings(source);
                read.ReadSettings();
                Assert.Equal(("de", 44u, 100u), (read.LanguageCode, read.LengthUnit, read.MaxHartQueryLength));
                Assert.Equal((1.5, true), (read.PlaybackSpeed, read.ShowAllVariables));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void EnumSettingFallsBackToTheDefault()
        {
            var source = new XmlFileSettingsSource(this.file);
            Assert.Equal(UnitType.Length, source.GetEnum("Kind", typeof(UnitType), UnitType.Length));
            source.Set("Kind", "Nonsense");
            // A stored text that names no member of the enum gives the default instead of
            // throwing.
            Assert.Equal(UnitType.Length, source.GetEnum("Kind", typeof(UnitType), UnitType.Length));
            source.SetEnum("Kind", UnitType.Volume);
            Assert.Equal(UnitType.Volume, source.GetEnum("Kind", typeof(UnitType), UnitType.Length));
        }

        [Fact]
        public void CustomSettingRoundTripsThroughXml()
        {
            var source = new XmlFileSettingsSource(this.file);
            source.SetCustom("Sample", new SampleSetting { Name = "Tank 1", Value = 2.75 });
            source.SaveSettings();
            // Saving and then reading back on the same source passes the value through the file
            // before GetCustom builds a SampleSetting from it.
            source.ReadSettings();
            var read = Assert.IsType<SampleSetting>(source.GetCustom("Sample", typeof(SampleSetting)));
            Assert.Equal("Tank 1", read.Name);
            Assert.Equal(2.75, read.Value);
        }

        [Fact]
        public void BrokenSettingsFileReadsAsTheDefaults()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.file));
            // The element is never closed, so the XML cannot be parsed.
            File.WriteAllText(this.file, "<Settings><Setting Name=\"LengthUnit\" Value=\"44\"");
            var settings = new HartUipSettings(new XmlFileSettingsSource(this.file));

            Assert.NotEqual(FileCheckState.Ok, settings.ReadSettingsCheckFile());
            // The 44 in the broken file is not taken, and the default of 41 stays.
            Assert.Equal(41u, settings.LengthUnit);
        }
    }
}
