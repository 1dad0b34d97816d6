/*
 * Holds the application's shared user-interface settings: the interface culture, main window
 * placement and size, theme index, length, area and angle units, decimal digits per length unit,
 * and tooltip delay. Each stored value has a private field, a static default and a static
 * AtomicElement. The AtomicElement passes the field's name and ties it to a version-1 XML key
 * through a reader and a builder. Setters notify through Set. The unit setters also put the
 * matching converter into static converter slots and raise change events, so code elsewhere
 * follows the active units. Digit counts are kept as text for storage and as a dictionary built
 * lazily from that text. ApplyDialogSettings copies a plugin dialog's choices through the public
 * setters, so all their side effects run.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Linq;
using Quaneren.Common.UI.Plugins;
using Quaneren.Common.UI.Properties;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Help;

// ReSharper disable once CheckNamespace

namespace Quaneren.Common.UI
{
    public abstract class UiSettingsBase : ObservableObject, IUnitSettings, ISettingsBase, IHelpSettings
    {
        #region Members

        public const string EnglishLanguageTag = "en-US";
        public const string SpanishLanguageTag = "es-ES";
        public const string FrenchLanguageTag = "fr-FR";
        public const string JapaneseLanguageTag = "ja-JP";
        /// <summary>
        /// MainWindowSize falls back to its default when either dimension is below this value.
        /// </summary>
        private const double MinimumMainWindowSize = 10.0;

        /// <summary>
        /// Stays null until LengthUnitsDigitCount is first read or assigned. After that it shadows
        /// _lengthUnitsDigitCountString.
        /// </summary>
        private Dictionary<LengthUnits, ushort> _lengthUnitsDigitCount;

        public static IEnumerable<string> Languages => LanguageCodes.Keys;

        /// <summary>
        /// The keys are resource display names and are read once, when the type initializes.
        /// Languages exposes these keys. CheckForUiCultureOverride does not check its result
        /// against this table.
        /// </summary>
        public static readonly Dictionary<string, string> LanguageCodes = new Dictionary<string, string>
        {
            { Resources.English, EnglishLanguageTag },
            { Resources.Spanish, SpanishLanguageTag },
            { Resources.French, FrenchLanguageTag },
            { Resources.Japanese, JapaneseLanguageTag }
        };


        private string _uiCulture = UiCultureDefault;
        public static readonly string UiCultureDefault = EnglishLanguageTag;
        /// <summary>
        /// Static initializers run in textual order, so each default must stay declared above the
        /// element that reads it. Otherwise the element would capture null or zero.
        /// </summary>
        public static readonly AtomicElement<string> UiCultureElement = new AtomicElement<string>(nameof(_uiCulture), UiCultureDefault, new AtomicVersion<string>(1, UiSettingsXml.Constants.V0001.UiCulture, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        protected UiSettingsBase()
        {
        }

        public string UiCulture
        {
            // A null, empty or whitespace culture reads as "en-US", even though the field keeps
            // the blank value.
            get => !string.IsNullOrWhiteSpace(_uiCulture) ? _uiCulture : UiCultureDefault;
            set => Set(() => UiCulture, ref _uiCulture, value);
        }

        /// <summary>
        /// Looks for locale.ini in applicationDataPath and reads its "LanguageId"/"Locale" entry. A
        /// non-empty entry replaces currentUiCulture. With no file, or an empty entry,
        /// currentUiCulture is returned unchanged. When deleteOverride is true the file is removed
        /// even if its entry was empty, so the override takes effect once.
        /// </summary>
        public static string CheckForUiCultureOverride(string applicationDataPath, string currentUiCulture, bool deleteOverride = true)
        {
            var uiCulture = currentUiCulture;
            var path = System.IO.Path.Combine(applicationDataPath, "locale.ini");
            if (System.IO.File.Exists(path))
            {
                var iniFile = new IniFile(path);
                string value = iniFile.Read("LanguageId", "Locale");
                if (!string.IsNullOrEmpty(value))
                {
                    uiCulture = value;
                }
                if (deleteOverride)
                {
                    FileUtilities.DeleteFile(path);
                }
            }
            return uiCulture;
        }

        private Point _mainWindowLocation = MainWindowLocationDefault;
        /// <summary>
        /// The default puts positive infinity in both coordinates, which sets it apart from any
        /// finite stored position.
        /// </summary>
        public static readonly Point MainWindowLocationDefault = new Point(double.PositiveInfinity, double.PositiveInfinity);
        public static readonly AtomicElement<Point> MainWindowLocationElement = new AtomicElement<Point>(nameof(_mainWindowLocation), MainWindowLocationDefault, new AtomicVersion<Point>(1, UiSettingsXml.Constants.V0001.MainWindowLocation, AtomicReader.ReadAsPoint, AtomicBuilder.BuildAsIs<Point>));

        public Point MainWindowLocation
        {
            get => _mainWindowLocation;
            set => Set(() => MainWindowLocation, ref _mainWindowLocation, value);
        }

        private Size _mainWindowSize = MainWindowSizeDefault;
        public static readonly Size MainWindowSizeDefault = UiSettingsDataProvider.DefaultWindowSize;
        public static readonly AtomicElement<Size> MainWindowSizeElement = new AtomicElement<Size>(nameof(_mainWindowSize), MainWindowSizeDefault, new AtomicVersion<Size>(1, UiSettingsXml.Constants.V0001.MainWindowSize, AtomicReader.ReadAsSize, AtomicBuilder.BuildAsIs<Size>));

        public Size MainWindowSize
        {
            get
            {
                // Example: a stored size of 5 by 600 fails the width test and is replaced by the
                // default. The reset writes the field directly, so no change notification is
                // raised.
                if (_mainWindowSize.Width < MinimumMainWindowSize || _mainWindowSize.Height < MinimumMainWindowSize)
                {
                    _mainWindowSize = MainWindowSizeDefault;
                }
                return _mainWindowSize;
            }
            set => Set(() => MainWindowSize, ref _mainWindowSize, value);
        }

        private bool _mainWindowMaximized = MainWindowMaximizedDefault;
        public static readonly bool MainWindowMaximizedDefault = false;
        public static readonly AtomicElement<bool> MainWindowMaximizedElement = new AtomicElement<bool>(nameof(_mainWindowMaximized), MainWindowMaximizedDefault, new AtomicVersion<bool>(1, UiSettingsXml.Constants.V0001.MainWindowMaximized, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>));

        public bool MainWindowMaximized
        {
            get => _mainWindowMaximized;
            set => Set(() => MainWindowMaximized, ref _mainWindowMaximized, value);
        }

        private int _selectedThemeIndex = SelectedThemeIndexDefault;
        public static readonly int SelectedThemeIndexDefault = -1;
        public static readonly AtomicElement<int> SelectedThemeIndexElement = new AtomicElement<int>(nameof(_selectedThemeIndex), SelectedThemeIndexDefault, new AtomicVersion<int>(1, UiSettingsXml.Constants.V0001.SelectedThemeIndex, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>));

        public int SelectedThemeIndex
        {
            get => _selectedThemeIndex;
            set => Set(() => SelectedThemeIndex, ref _selectedThemeIndex, value);
        }

        private LengthUnits _lengthUnits = LengthUnitsDefault;
        public static readonly LengthUnits LengthUnitsDefault = LengthUnits.Inches;
        public static readonly AtomicElement<LengthUnits> LengthUnitsElement = new AtomicElement<LengthUnits>(nameof(_lengthUnits), LengthUnitsDefault, new AtomicVersion<LengthUnits>(1, UiSettingsXml.Constants.V0001.LengthUnits, AtomicReader.ReadAsEnum<LengthUnits>, AtomicBuilder.BuildAsIs<LengthUnits>));

        private string _lengthUnitsDigitCountString = LengthUnitsDigitCountStringDefault;
        /// <summary>
        /// Holds one "Name:count" pair per line. It must name every LengthUnits member, because
        /// BuildLengthUnitsDigitCountDictionary throws when this default text parses short.
        /// </summary>
        public static readonly string LengthUnitsDigitCountStringDefault = "Inches:3\nFeet:4\nYards:4\nMillimeters:1\nCentimeters:2\nMeters:3";
        public static readonly AtomicElement<string> LengthUnitsDigitCountElement = new AtomicElement<string>(nameof(_lengthUnitsDigitCountString), LengthUnitsDigitCountStringDefault, new AtomicVersion<string>(1, UiSettingsXml.Constants.V0001.LengthUnitsDigitCount, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>));

        public LengthUnits LengthUnits
        {
            get => _lengthUnits;
            set
            {
                // The old unit is captured before Set so that the event can report both the old
                // and the new unit.
                var oldLengthUnits = _lengthUnits;
                Set(() => LengthUnits, ref _lengthUnits, value);
                // The labels, tooltips and converter are all computed from LengthUnits, so they
                // are notified here. These notifications, the converter push and the event run
                // even when Set found no change.
                RaisePropertyChanged(() => LengthUnitsLabel);
                RaisePropertyChanged(() => LengthUnitsToolTip);
                RaisePropertyChanged(() => LengthPerSecondUnitsLabel);
                RaisePropertyChanged(() => LengthPerSecondUnitsToolTip);
                RaisePropertyChanged(() => LengthUnitsPerSecondSquaredLabel);
                RaisePropertyChanged(() => LengthUnitsPerSecondSquaredToolTip);
                RaisePropertyChanged(() => DotsPerLengthUnitLabel);
                RaisePropertyChanged(() => DotsPerLengthUnitToolTip);
                RaisePropertyChanged(() => LengthConverter);
                // Stores the converter in a process-wide static slot, so every converter user
                // switches units together.
                Quaneren.Presentation.Core.Converters.LengthUnitsConverter.CurrentConverter = LengthConverter;
                // A read-only culture would throw if written to. With the default text, switching
                // to Millimeters sets 1 decimal digit and switching to Inches sets 3.
                if (!CultureInfo.CurrentCulture.IsReadOnly)
                {
                    CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits = LengthUnitsDigitCount[value];
                }
                OnLengthUnitsChanged(oldLengthUnits, _lengthUnits);
            }
        }

        public event EventHandler<LengthUnitsChangedEventArgs> LengthUnitsChanged;

        protected virtual void OnLengthUnitsChanged(LengthUnits oldUnits, LengthUnits newUnits)
        {
            LengthUnitsChanged?.Invoke(this, new LengthUnitsChangedEventArgs(oldUnits, newUnits));
        }

        public Quaneren.Core.LengthConverter LengthConverter => Units.GetUnits(LengthUnits);

        /// <summary>
        /// Splits the text on '\n' into entries and splits each entry on ':'. The unit name is
        /// parsed ignoring case, and the count is parsed as an invariant ushort. Entries that do
        /// not parse are skipped, but a repeated unit makes Add throw. If the text does not yield a
        /// count for every enum name, the default text is parsed instead, and the default itself
        /// failing throws. Example: "Inches:3\nFeet:x" yields one entry, so the default dictionary
        /// is returned.
        /// </summary>
        public static Dictionary<LengthUnits, ushort> BuildLengthUnitsDigitCountDictionary(string value, bool isDefault)
        {
            var array = value.Split(new[] { '\n' });
            var dictionary = new Dictionary<LengthUnits, ushort>();
            foreach (var entry in array)
            {
                var data = entry.Split(new[] { ':' });
                if (data.Length == 2 && Enum.TryParse(data[0], true, out LengthUnits units) && ushort.TryParse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var count))
                {
                    dictionary.Add(units, count);
                }
            }
            return dictionary.Count == Enum.GetNames(typeof(LengthUnits)).Length
                ? dictionary
                : isDefault
                    ? throw new InvalidOperationException("Missing length units from default value.")
                    : BuildLengthUnitsDigitCountDictionary(LengthUnitsDigitCountStringDefault, true);
        }

        /// <summary>
        /// AppendLine ends each line with Environment.NewLine, so splitting on '\n' leaves a
        /// trailing '\r' on each count. NumberStyles.Any allows trailing white space, which
        /// includes '\r', so the text parses back. Trim removes the final newline.
        /// </summary>
        private string BuildLengthUnitsDigitCountString()
        {
            var stringBuilder = new System.Text.StringBuilder();
            foreach (var entry in _lengthUnitsDigitCount)
            {
                stringBuilder.AppendLine($"{entry.Key}:{entry.Value}");
            }
            return stringBuilder.ToString().Trim();
        }

        public System.Collections.Generic.Dictionary<LengthUnits, ushort> LengthUnitsDigitCount
        {
            // Text that does not parse gives the default counts. _lengthUnitsDigitCountString
            // itself keeps the text that was stored.
            get => _lengthUnitsDigitCount ?? (_lengthUnitsDigitCount = BuildLengthUnitsDigitCountDictionary(_lengthUnitsDigitCountString, false));
            set
            {
                // Only the key count is checked. A null dictionary fails here with a
                // NullReferenceException.
                if (value.Keys.Count != Enum.GetNames(typeof(LengthUnits)).Length)
                {
                    throw new InvalidOperationException("New length units digit count dictionary does not match " + "the number of length units available.");
                }
                // The field must be assigned before BuildLengthUnitsDigitCountString runs, because
                // that method enumerates _lengthUnitsDigitCount. The static converter then
                // receives this same dictionary instance.
                _lengthUnitsDigitCount = value;
                _lengthUnitsDigitCountString = BuildLengthUnitsDigitCountString();
                Quaneren.Presentation.Core.Converters.LengthUnitsConverter.LengthUnitsDigitCount = _lengthUnitsDigitCount;
                if (!CultureInfo.CurrentCulture.IsReadOnly)
                {
                    CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits = _lengthUnitsDigitCount[_lengthUnits];
                }
                // Raises the event with the same old and new unit, so listeners refresh when only
                // the digit counts change. No PropertyChanged notification is raised for this
                // property.
                OnLengthUnitsChanged(_lengthUnits, _lengthUnits);
            }
        }

        /// <summary>
        /// Uses the digit count of the LengthUnits member whose value is zero. With d digits the
        /// tolerance is half a unit at place d+1. Example: d=3 gives 0.1^4 × 5 = 0.0005, and
        /// rounding to 4 places removes floating-point residue.
        /// </summary>
        public double NativeLengthUnitsTolerance => Math.Round(Math.Pow(0.1, LengthUnitsDigitCount[default] + 1) * 5, LengthUnitsDigitCount[default] + 1);

        #endregion

        #region Area Units

        private LengthUnits _areaUnits = AreaUnitsDefault;
        public static readonly LengthUnits AreaUnitsDefault = LengthUnits.Feet;
        public static readonly AtomicElement<LengthUnits> AreaUnitsElement = new AtomicElement<LengthUnits>(nameof(_areaUnits), AreaUnitsDefault, new AtomicVersion<LengthUnits>(1, UiSettingsXml.Constants.V0001.AreaUnits, AtomicReader.ReadAsEnum<LengthUnits>, AtomicBuilder.BuildAsIs<LengthUnits>));

        public LengthUnits AreaUnits
        {
            get => _areaUnits;
            set
            {
                // The label, tooltip, converter slot and event follow the same pattern as
                // LengthUnits. AreaUnitsChanged carries no old value, though.
                Set(() => AreaUnits, ref _areaUnits, value);
                RaisePropertyChanged(() => AreaUnitsLabel);
                RaisePropertyChanged(() => AreaUnitsToolTip);
                RaisePropertyChanged(() => AreaConverter);
                Quaneren.Presentation.Core.Converters.AreaUnitsConverter.CurrentConverter = AreaConverter;
                AreaUnitsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AreaUnitsChanged;

        public AreaConverter AreaConverter => Units.GetAreaUnits(AreaUnits);

        #endregion

        public static readonly AngleUnits AngleUnitsDefault = AngleUnits.Degrees;
        /// <summary>
        /// The AtomicElement stays above the field here. That is harmless, because nameof only
        /// needs the field's name.
        /// </summary>
        public static readonly AtomicElement<AngleUnits> AngleUnitsElement = new AtomicElement<AngleUnits>(nameof(_angleUnits), AngleUnitsDefault, new AtomicVersion<AngleUnits>(1, UiSettingsXml.Constants.V0001.AngleUnits, AtomicReader.ReadAsEnum<AngleUnits>, AtomicBuilder.BuildAsIs<AngleUnits>));
        private AngleUnits _angleUnits = AngleUnitsDefault;

        public AngleUnits AngleUnits
        {
            get => _angleUnits;
            set
            {
                // The angle label, tooltip and converter depend on AngleUnits, so they are
                // notified here and the static AngleUnitsConverter slot is updated.
                // AngleUnitsChanged fires even when Set found no change.
                Set(() => AngleUnits, ref _angleUnits, value);
                RaisePropertyChanged(() => AngleUnitsLabel);
                RaisePropertyChanged(() => AngleUnitsLabelTooltip);
                RaisePropertyChanged(() => AngleConverter);
                Quaneren.Presentation.Core.Converters.AngleUnitsConverter.CurrentConverter = AngleConverter;
                AngleUnitsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AngleUnitsChanged;

        public AngleConverter AngleConverter => Units.GetUnits(AngleUnits);

        /// <summary>
        /// The label and tooltip properties store nothing and are recomputed on every read. They
        /// update on screen only through the notifications raised in the unit setters.
        /// </summary>
        public string LengthUnitsLabel => Quaneren.Presentation.Core.UnitsLabels.UnitsLabelFromUnits(LengthUnits);

        public string LengthUnitsToolTip => Quaneren.Presentation.Core.UnitsLabels.LengthUnitsTooltipFromUnits(LengthUnits);

        public string LengthPerSecondUnitsLabel => Quaneren.Presentation.Core.UnitsLabels.UnitsPerSecondLabelFromUnits(LengthUnits);

        public string LengthPerSecondUnitsToolTip => Quaneren.Presentation.Core.UnitsLabels.UnitsPerSecondTooltipFromUnits(LengthUnits);

        public string LengthUnitsPerSecondSquaredLabel => Quaneren.Presentation.Core.UnitsLabels.UnitsPerSecondSquaredLabelFromUnits(LengthUnits);

        public string LengthUnitsPerSecondSquaredToolTip => Quaneren.Presentation.Core.UnitsLabels.UnitsPerSecondSquaredTooltipFromUnits(LengthUnits);

        public string DotsPerLengthUnitLabel => Quaneren.Presentation.Core.UnitsLabels.DotsPerLengthUnitLabelFromUnits(LengthUnits);

        public string DotsPerLengthUnitToolTip => Quaneren.Presentation.Core.UnitsLabels.DotsPerLengthUnitTooltipFromUnits(LengthUnits);

        public string AngleUnitsLabel => Quaneren.Presentation.Core.UnitsLabels.UnitsLabelFromUnits(AngleUnits);

        public string AngleUnitsLabelTooltip => Quaneren.Presentation.Core.UnitsLabels.AngleUnitsTooltipFromUnits(AngleUnits);

        public string AreaUnitsLabel => Quaneren.Presentation.Core.UnitsLabels.AreaUnitsLabelFromUnits(AreaUnits);

        public string AreaUnitsToolTip => Quaneren.Presentation.Core.UnitsLabels.AreaUnitsTooltipFromUnits(AreaUnits);

        /// <summary>
        /// MinimumToolTipInitialShowDelay and MaximumToolTipInitialShowDelay are the bounds the
        /// ToolTipInitialShowDelay setter passes to MinMax.
        /// </summary>
        public static int MinimumToolTipInitialShowDelay => 0;

        public static int MaximumToolTipInitialShowDelay => 60000;

        public static readonly int ToolTipInitialShowDelayDefault = 800;
        public static readonly AtomicElement<int> ToolTipInitialShowDelayElement = new AtomicElement<int>(nameof(_toolTipInitialShowDelay), ToolTipInitialShowDelayDefault, new AtomicVersion<int>(1, UiSettingsXml.Constants.V0001.ToolTipInitialShowDelay, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>));
        private int _toolTipInitialShowDelay = ToolTipInitialShowDelayDefault;

        public int ToolTipInitialShowDelay
        {
            get => _toolTipInitialShowDelay;
            set
            {
                // The incoming value goes through MinMax with the 0 and 60000 bounds before it is
                // stored. The stored result, not the raw value, is then pushed to
                // ToolTipHelper.Default.
                Set(() => ToolTipInitialShowDelay, ref _toolTipInitialShowDelay, value.MinMax(MinimumToolTipInitialShowDelay, MaximumToolTipInitialShowDelay));
                ToolTipHelper.Default.InitialShowDelay = _toolTipInitialShowDelay;
            }
        }

        /// <summary>
        /// LengthUnits is assigned before LengthUnitsDigitCount. That way the final
        /// NumberDecimalDigits comes from the dialog's dictionary for the dialog's unit, and
        /// LengthUnitsChanged fires twice. If the dialog's dictionary lacks a unit, the digit
        /// setter throws after culture and length units are already applied, and the remaining
        /// properties are left unchanged.
        /// </summary>
        public void ApplyDialogSettings(PluginDialogSettings settings)
        {
            UiCulture = settings.UiCulture;
            LengthUnits = settings.LengthUnits;
            LengthUnitsDigitCount = settings.LengthUnitsDigitCount;
            AngleUnits = settings.AngleUnits;
            AreaUnits = settings.AreaUnits;
            ToolTipInitialShowDelay = settings.ToolTipInitialShowDelay;
            SelectedThemeIndex = settings.SelectedThemeIndex;
        }
    }
}
