using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Xunit;

namespace Quaneren.Tests.CommonUI
{
    public class UiSettingsBaseTests
    {
        /// <summary>
        /// An application's settings as the programs derive them (010/030/033 AppSettings).
        /// </summary>
        private class TestSettings : UiSettingsBase
        {
        }

        /// <summary>
        /// Saved and loaded as the applications' AppSettingsXml do: the property elements of
        /// version 1 under a root, read back by the atomic reader.
        /// </summary>
        private static XElement Save(TestSettings settings)
        {
            return new XElement("Settings", AtomicBuilder.BuildPropertyElements(settings, 1));
        }

        /// <summary>
        /// Reads each of the settings' atomic elements back as AtomicReader.BuildObject does. Its
        /// last step, looking for a deserialized callback, reflects every method of the object, and
        /// Mono cannot read those of ObservableObject that name WPF types (GetVisibility), so the
        /// elements are read here directly.
        /// </summary>
        private static TestSettings Load(XElement element)
        {
            var settings = new TestSettings();
            var record = new AtomicErrorRecord();
            foreach (var field in typeof(TestSettings).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy))
            {
                if (field.GetValue(null) is AtomicElement atomicElement)
                {
                    atomicElement.SetValue(element, settings, 1, record);
                }
            }
            return settings;
        }

        [Fact]
        public void SettingsSavedAreLoadedBack()
        {
            var settings = new TestSettings
            {
                UiCulture = UiSettingsBase.FrenchLanguageTag,
                MainWindowLocation = new Point(120, 80),
                MainWindowSize = new Size(1280, 720),
                MainWindowMaximized = true,
                SelectedThemeIndex = 2
            };

            var element = Save(settings);
            // The element names the settings file holds.
            Assert.Equal("fr-FR", (string)element.Element("UiCulture"));

            var loaded = Load(new XElement(element));

            Assert.Equal("fr-FR", loaded.UiCulture);
            Assert.Equal(new Point(120, 80), loaded.MainWindowLocation);
            Assert.Equal(new Size(1280, 720), loaded.MainWindowSize);
            Assert.True(loaded.MainWindowMaximized);
            Assert.Equal(2, loaded.SelectedThemeIndex);
            Assert.Equal(LengthUnits.Inches, loaded.LengthUnits);
            Assert.Equal(3, loaded.LengthUnitsDigitCount[LengthUnits.Inches]);
        }

        [Fact]
        public void StoredUnitsAndDigitCountsAreRead()
        {
            var element = Save(new TestSettings());
            element.Element("LengthUnits").Value = "Millimeters";
            element.Element("AreaUnits").Value = "Meters";
            // Written by the settings with CRLF line ends.
            element.Element("LengthUnitsDigitCount").Value = "Inches:2\r\nFeet:3\r\nYards:3\r\nMillimeters:0\r\nCentimeters:1\r\nMeters:4";

            var loaded = Load(element);

            Assert.Equal(LengthUnits.Millimeters, loaded.LengthUnits);
            Assert.Equal(LengthUnits.Meters, loaded.AreaUnits);
            Assert.Equal(0, loaded.LengthUnitsDigitCount[LengthUnits.Millimeters]);
            Assert.Equal(4, loaded.LengthUnitsDigitCount[LengthUnits.Meters]);
            // Half a unit in the first digit past the inches' two shown.
            Assert.Equal(0.005, loaded.NativeLengthUnitsTolerance);
        }

        [Fact]
        public void UnusableStoredValuesReadAsDefaults()
        {
            var element = Save(new TestSettings());
            element.Element("UiCulture").Value = " ";
            element.Element("MainWindowSize").Value = new Size(5, 400).ToString(System.Globalization.CultureInfo.InvariantCulture);
            // A unit missing from the digit counts: all counts come from the default.
            element.Element("LengthUnitsDigitCount").Value = "Inches:5\nFeet:4";

            var loaded = Load(element);

            Assert.Equal(UiSettingsBase.EnglishLanguageTag, loaded.UiCulture);
            Assert.Equal(UiSettingsBase.MainWindowSizeDefault, loaded.MainWindowSize);
            Assert.Equal(3, loaded.LengthUnitsDigitCount[LengthUnits.Inches]);
            Assert.Equal(1, loaded.LengthUnitsDigitCount[LengthUnits.Millimeters]);
        }
    }
}
