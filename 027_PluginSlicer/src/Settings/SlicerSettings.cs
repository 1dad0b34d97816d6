/*
 * Holds the user-editable options for slicing material into strips: material width, slice sizes,
 * seams, labels and their tools, pattern-name options, the last slice method and the slice
 * direction. Each persisted value has a static default and an AtomicElement that pairs the name of
 * its private backing field with a version-1 XML name and read/build converters. Property setters
 * clamp out-of-range numbers, then store through the inherited Set call. Changing SliceDirection
 * remaps both label placements and re-announces the direction-dependent heading and label texts.
 * The seam and label tool lists are filtered from SettingsSource on first read and cached.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Common.UI;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Plugin.Slicer.Model;

namespace Plugin.Slicer.Settings
{
    /// <summary>
    /// Sealed settings object, built on UiSettingsBase and marked IAtomicObject so its
    /// AtomicElement descriptors can describe its state.
    /// </summary>
    public sealed class SlicerSettings : UiSettingsBase, IAtomicObject
    {
        /// <summary>
        /// Upper bound on the number of slices, published for other code to read; nothing in this
        /// class compares against it.
        /// </summary>
        public static readonly int MaximumSliceCount = 500;

        public static readonly double MaterialWidthDefault = 60.0;
        /// <summary>
        /// Ties _materialWidth, by its field name, to its XML name at version 1, with a default of
        /// 60. ReadAsDouble turns the stored text into a double, and BuildAsIs writes the value
        /// back unchanged. The other descriptors below follow this same pattern with their own
        /// type, default and reader.
        /// </summary>
        public static readonly AtomicElement<double> MaterialWidthElement = new AtomicElement<double>(
            nameof(_materialWidth), MaterialWidthDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.MaterialWidth,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly double MinimumSliceDefault = 10.0;
        public static readonly AtomicElement<double> MinimumSliceElement = new AtomicElement<double>(
            nameof(_minimumSlice), MinimumSliceDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.MinimumSlice,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly double DefaultSliceDefault = 60.0;
        public static readonly AtomicElement<double> DefaultSliceElement = new AtomicElement<double>(
            nameof(_defaultSlice), DefaultSliceDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.DefaultSlice,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly int SliceLineToolDefault = 0;
        /// <summary>
        /// Tool choices are stored as plain ints, read with ReadAsInteger, with 0 as the default.
        /// </summary>
        public static readonly AtomicElement<int> SliceLineToolElement = new AtomicElement<int>(
            nameof(_sliceLineTool), SliceLineToolDefault,
            new AtomicVersion<int>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.SliceLineTool,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        public static readonly double MinimumLabelHeightDefault = 0.3;
        public static readonly AtomicElement<double> MinimumLabelHeightElement = new AtomicElement<double>(
            nameof(_minimumLabelHeight), MinimumLabelHeightDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.MinimumLabelHeight,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly double LeftSeamDefault = 1.0;
        public static readonly AtomicElement<double> LeftSeamElement = new AtomicElement<double>(
            nameof(_leftSeam), LeftSeamDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LeftSeam,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly double RightSeamDefault = 1.0;
        public static readonly AtomicElement<double> RightSeamElement = new AtomicElement<double>(
            nameof(_rightSeam), RightSeamDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.RightSeam,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly int LeftSeamToolDefault = 0;
        public static readonly AtomicElement<int> LeftSeamToolElement = new AtomicElement<int>(
            nameof(_leftSeamTool), LeftSeamToolDefault,
            new AtomicVersion<int>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LeftSeamTool,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        public static readonly int RightSeamToolDefault = 0;
        public static readonly AtomicElement<int> RightSeamToolElement = new AtomicElement<int>(
            nameof(_rightSeamTool), RightSeamToolDefault,
            new AtomicVersion<int>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.RightSeamTool,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        public static readonly string LeftLabelDefault = "";
        public static readonly AtomicElement<string> LeftLabelElement = new AtomicElement<string>(
            nameof(_leftLabel), LeftLabelDefault,
            new AtomicVersion<string>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LeftLabel,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        public static readonly string RightLabelDefault = "";
        public static readonly AtomicElement<string> RightLabelElement = new AtomicElement<string>(
            nameof(_rightLabel), RightLabelDefault,
            new AtomicVersion<string>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.RightLabel,
                valueConverter: AtomicReader.ReadAsString,
                objectConverter: AtomicBuilder.BuildAsIs<string>));

        public static readonly int LeftLabelToolDefault = 0;
        public static readonly AtomicElement<int> LeftLabelToolElement = new AtomicElement<int>(
            nameof(_leftLabelTool), LeftLabelToolDefault,
            new AtomicVersion<int>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LeftLabelTool,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        public static readonly int RightLabelToolDefault = 0;
        public static readonly AtomicElement<int> RightLabelToolElement = new AtomicElement<int>(
            nameof(_rightLabelTool), RightLabelToolDefault,
            new AtomicVersion<int>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.RightLabelTool,
                valueConverter: AtomicReader.ReadAsInteger,
                objectConverter: AtomicBuilder.BuildAsIs<int>));

        /// <summary>
        /// Not persisted: it has no AtomicElement, and as an auto-property it skips Set, so
        /// assigning it raises no change notice through this class.
        /// </summary>
        public bool IsLabelsAdded { get; set; } = true;

        public static readonly bool AddPatternNameToLeftLabelDefault = false;
        /// <summary>
        /// Booleans are read with ReadAsBoolean, and both pattern-name flags default to false.
        /// </summary>
        public static readonly AtomicElement<bool> AddPatternNameToLeftLabelElement = new AtomicElement<bool>(
            nameof(_addPatternNameToLeftLabel), AddPatternNameToLeftLabelDefault,
            new AtomicVersion<bool>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.AddPatternNameToLeftLabel,
                valueConverter: AtomicReader.ReadAsBoolean,
                objectConverter: AtomicBuilder.BuildAsIs<bool>));

        public static readonly bool AddPatternNameToRightLabelDefault = false;
        public static readonly AtomicElement<bool> AddPatternNameToRightLabelElement = new AtomicElement<bool>(
            nameof(_addPatternNameToRightLabel), AddPatternNameToRightLabelDefault,
            new AtomicVersion<bool>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.AddPatternNameToRightLabel,
                valueConverter: AtomicReader.ReadAsBoolean,
                objectConverter: AtomicBuilder.BuildAsIs<bool>));

        public static readonly LabelPlacement LeftLabelPlacementDefault = LabelPlacement.TopPlacement;
        /// <summary>
        /// Enum values are read with ReadAsEnum, so the stored text has to match a LabelPlacement
        /// member; both placements start as TopPlacement.
        /// </summary>
        public static readonly AtomicElement<LabelPlacement> LeftLabelPlacementElement = new AtomicElement<LabelPlacement>(
            nameof(_leftLabelPlacement), LeftLabelPlacementDefault,
            new AtomicVersion<LabelPlacement>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LeftLabelPlacement,
                valueConverter: AtomicReader.ReadAsEnum<LabelPlacement>,
                objectConverter: AtomicBuilder.BuildAsIs<LabelPlacement>));

        public static readonly LabelPlacement RightLabelPlacementDefault = LabelPlacement.TopPlacement;
        public static readonly AtomicElement<LabelPlacement> RightLabelPlacementElement = new AtomicElement<LabelPlacement>(
            nameof(_rightLabelPlacement), RightLabelPlacementDefault,
            new AtomicVersion<LabelPlacement>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.RightLabelPlacement,
                valueConverter: AtomicReader.ReadAsEnum<LabelPlacement>,
                objectConverter: AtomicBuilder.BuildAsIs<LabelPlacement>));

        public static readonly double PatternNameSizeDefault = 2.0;
        public static readonly AtomicElement<double> PatternNameSizeElement = new AtomicElement<double>(
            nameof(_patternNameSize), PatternNameSizeDefault,
            new AtomicVersion<double>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.PatternNameSize,
                valueConverter: AtomicReader.ReadAsDouble,
                objectConverter: AtomicBuilder.BuildAsIs<double>));

        public static readonly bool PatternNamesEnabledDefault = false;
        public static readonly AtomicElement<bool> PatternNamesEnabledElement = new AtomicElement<bool>(
            nameof(_patternNamesEnabled), PatternNamesEnabledDefault,
            new AtomicVersion<bool>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.PatternNamesEnabled,
                valueConverter: AtomicReader.ReadAsBoolean,
                objectConverter: AtomicBuilder.BuildAsIs<bool>));

        public static readonly SliceMethod LastSliceMethodDefault = SliceMethod.Default;
        public static readonly AtomicElement<SliceMethod> LastSliceMethodElement = new AtomicElement<SliceMethod>(
            nameof(_lastSliceMethod), LastSliceMethodDefault,
            new AtomicVersion<SliceMethod>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.LastSliceMethod,
                valueConverter: AtomicReader.ReadAsEnum<SliceMethod>,
                objectConverter: AtomicBuilder.BuildAsIs<SliceMethod>));

        /// <summary>
        /// Vertical is the starting direction, and VerifyLabelPlacement and the heading properties
        /// key off it.
        /// </summary>
        public static readonly AlignmentDirection SliceDirectionDefault = AlignmentDirection.Vertical;
        public static readonly AtomicElement<AlignmentDirection> SliceDirectionElement = new AtomicElement<AlignmentDirection>(
            nameof(_sliceDirection), SliceDirectionDefault,
            new AtomicVersion<AlignmentDirection>(
                version: 1,
                name: SlicerSettingsXml.Constants.V0001.SliceDirection,
                valueConverter: AtomicReader.ReadAsEnum<AlignmentDirection>,
                objectConverter: AtomicBuilder.BuildAsIs<AlignmentDirection>));

        /// <summary>
        /// Source of the tool collection that the two filtered tool lists draw from; assigned
        /// through the SettingsSource property.
        /// </summary>
        private IPresentationSettingsSource _settingsSource;
        /// <summary>
        /// Lazy cache filled on the first read of AvailableSeamTools.
        /// </summary>
        private IReadOnlyCollection<Tool> _availableSeamTools;
        private IReadOnlyCollection<Tool> _availableLabelTools;

        /// <summary>
        /// Runs the placement check once against the field defaults: with Vertical and
        /// TopPlacement, the vertical branch matches nothing, so a fresh instance keeps both
        /// placements at TopPlacement.
        /// </summary>
        public SlicerSettings()
        {
            VerifyLabelPlacement();
        }

        /// <summary>
        /// Keeps both label placements consistent with the direction. Horizontal turns Bottom into
        /// Left and Top into Right; Vertical turns Left into Bottom and Right into Top. Any other
        /// placement value is left alone. Because the pairs mirror each other, a round trip
        /// restores the value: TopPlacement becomes RightPlacement on switching to Horizontal, then
        /// TopPlacement again on switching back.
        /// </summary>
        private void VerifyLabelPlacement()
        {
            // Reads the field rather than the property, which is the same value; SliceDirection's
            // setter stores first, so this sees the new direction.
            if (_sliceDirection == AlignmentDirection.Horizontal)
            {
                if (LeftLabelPlacement == LabelPlacement.BottomPlacement)
                    LeftLabelPlacement = LabelPlacement.LeftPlacement;
                else if (LeftLabelPlacement == LabelPlacement.TopPlacement)
                    LeftLabelPlacement = LabelPlacement.RightPlacement;

                if(RightLabelPlacement== LabelPlacement.BottomPlacement)
                    RightLabelPlacement = LabelPlacement.LeftPlacement;
                else if(RightLabelPlacement == LabelPlacement.TopPlacement)
                    RightLabelPlacement = LabelPlacement.RightPlacement;
            }
            else
            {
                // Vertical branch, reached for Vertical or any other non-Horizontal direction
                // value.
                if (LeftLabelPlacement == LabelPlacement.LeftPlacement)
                    LeftLabelPlacement = LabelPlacement.BottomPlacement;
                else if (LeftLabelPlacement == LabelPlacement.RightPlacement)
                    LeftLabelPlacement = LabelPlacement.TopPlacement;

                if (RightLabelPlacement == LabelPlacement.LeftPlacement)
                    RightLabelPlacement = LabelPlacement.BottomPlacement;
                else if (RightLabelPlacement == LabelPlacement.RightPlacement)
                    RightLabelPlacement = LabelPlacement.TopPlacement;
            }
        }

        [AtomicResolve]
        public IPresentationSettingsSource SettingsSource
        {
            get => _settingsSource;
            // SettingsSource must be assigned before AvailableSeamTools or AvailableLabelTools is
            // first read, since both filters dereference it.
            set => Set(() => SettingsSource, ref _settingsSource, value);
        }

        /// <summary>
        /// Seam tools are those whose ProcessType is Reference, Cut or Mark; ToList materializes
        /// the result so the cache holds a fixed snapshot.
        /// </summary>
        private IReadOnlyCollection<Tool> GetAvailableSeamTools()
        {
            return SettingsSource.ToolCollection.Where(
                t => t.ProcessType == ProcessType.Reference ||
                     t.ProcessType == ProcessType.Cut ||
                     t.ProcessType == ProcessType.Mark).ToList();
        }

        /// <summary>
        /// Filled on the first read and then reused, so a later change to SettingsSource or its
        /// ToolCollection does not change what this returns.
        /// </summary>
        public IReadOnlyCollection<Tool> AvailableSeamTools => _availableSeamTools ?? (_availableSeamTools = GetAvailableSeamTools());

        /// <summary>
        /// Label tools are Reference and Mark only; unlike seam tools, Cut is left out.
        /// </summary>
        private IReadOnlyCollection<Tool> GetAvailableLabelTools()
        {
            return SettingsSource.ToolCollection.
                Where(t => t.ProcessType == ProcessType.Reference ||
                           t.ProcessType == ProcessType.Mark).ToList();
        }

        /// <summary>
        /// Cached the same way as AvailableSeamTools, in its own field, so each list is built at
        /// most once per instance.
        /// </summary>
        public IReadOnlyCollection<Tool> AvailableLabelTools => _availableLabelTools ?? (_availableLabelTools = GetAvailableLabelTools());

        private double _materialWidth = MaterialWidthDefault;

        public double MaterialWidth
        {
            get => _materialWidth;
            set
            {
                // Zero or negative widths fall back to the default rather than being rejected:
                // setting -5 stores 60.
                if (value <= 0)
                    value = MaterialWidthDefault;

                Set(() => MaterialWidth, ref _materialWidth, value);
            }
        }

        private double _minimumSlice = MinimumSliceDefault;
        public double MinimumSlice
        {
            get => _minimumSlice;
            set
            {
                // A non-positive minimum is replaced with the default of 10 before storing.
                if (value <= 0)
                    value = MinimumSliceDefault;

                Set(() => MinimumSlice, ref _minimumSlice, value);
                // Raised on every assignment after Set, including when the value is unchanged or
                // was replaced by the default.
                MinimumSliceChanged?.Invoke(this, System.EventArgs.Empty);

            }
        }

        /// <summary>
        /// Lets listeners react to a new minimum slice.
        /// </summary>
        public event System.EventHandler MinimumSliceChanged;

        private double _defaultSlice = DefaultSliceDefault;

        public double DefaultSlice
        {
            get => _defaultSlice;
            set
            {
                // Non-positive values become the default of 60, so 0 stores 60.
                if (value <= 0)
                    value = DefaultSliceDefault;

                Set(() => DefaultSlice, ref _defaultSlice, value);
            }
        }

        private int _sliceLineTool = SliceLineToolDefault;

        /// <summary>
        /// No range check here; any int is stored as the slice line tool.
        /// </summary>
        public int SliceLineTool
        {
            get => _sliceLineTool;
            set => Set(() => SliceLineTool, ref _sliceLineTool, value);
        }

        private double _minimumLabelHeight = MinimumLabelHeightDefault;

        public double MinimumLabelHeight
        {
            get => _minimumLabelHeight;
            set
            {
                // The cutoff is 0.02, but a value below it resets to the default of 0.3, not to
                // 0.02: setting 0.01 stores 0.3, while 0.02 is kept as is.
                if (value < .02)
                    value = MinimumLabelHeightDefault;

                Set(() => MinimumLabelHeight, ref _minimumLabelHeight, value);
            }
        }

        private double _leftSeam = LeftSeamDefault;

        public double LeftSeam
        {
            get => _leftSeam;
            set
            {
                // Zero is a valid seam; only negatives reset, so -1 stores 1.0 and 0 stays 0.
                if (value < 0)
                    value = LeftSeamDefault;

                Set(() => LeftSeam, ref _leftSeam, value);
            }
        }

        private double _rightSeam = RightSeamDefault;

        public double RightSeam
        {
            get => _rightSeam;
            set
            {
                // Same rule as LeftSeam: negatives reset to the 1.0 default, and zero is kept.
                if (value < 0)
                    value = RightSeamDefault;

                Set(() => RightSeam, ref _rightSeam, value);
            }
        }

        private int _leftSeamTool = LeftSeamToolDefault;

        public int LeftSeamTool
        {
            get => _leftSeamTool;
            set => Set(() => LeftSeamTool, ref _leftSeamTool, value);
        }

        private int _rightSeamTool = RightSeamToolDefault;

        public int RightSeamTool
        {
            get => _rightSeamTool;
            set => Set(() => RightSeamTool, ref _rightSeamTool, value);
        }

        private string _leftLabel = LeftLabelDefault;

        public string LeftLabel
        {
            get => _leftLabel;
            // Strings are stored without trimming or null checks.
            set => Set(() => LeftLabel, ref _leftLabel, value);
        }

        private string _rightLabel = RightLabelDefault;

        public string RightLabel
        {
            get => _rightLabel;
            set => Set(() => RightLabel, ref _rightLabel, value);
        }

        private int _leftLabelTool = LeftLabelToolDefault;

        public int LeftLabelTool
        {
            get => _leftLabelTool;
            set => Set(() => LeftLabelTool, ref _leftLabelTool, value);
        }

        private int _rightLabelTool = RightLabelToolDefault;

        public int RightLabelTool
        {
            get => _rightLabelTool;
            set => Set(() => RightLabelTool, ref _rightLabelTool, value);
        }

        private bool _addPatternNameToLeftLabel = AddPatternNameToLeftLabelDefault;

        public bool AddPatternNameToLeftLabel
        {
            get => _addPatternNameToLeftLabel;
            set => Set(() => AddPatternNameToLeftLabel, ref _addPatternNameToLeftLabel, value);
        }

        private bool _addPatternNameToRightLabel = AddPatternNameToRightLabelDefault;

        public bool AddPatternNameToRightLabel
        {
            get => _addPatternNameToRightLabel;
            set => Set(() => AddPatternNameToRightLabel, ref _addPatternNameToRightLabel, value);
        }

        private LabelPlacement _leftLabelPlacement = LeftLabelPlacementDefault;

        public LabelPlacement LeftLabelPlacement
        {
            get => _leftLabelPlacement;
            // Plain store; the direction-specific remapping happens only in VerifyLabelPlacement,
            // so direct assignments may hold any placement until the next direction change.
            set => Set(() => LeftLabelPlacement, ref _leftLabelPlacement, value);
        }

        private LabelPlacement _rightLabelPlacement = RightLabelPlacementDefault;

        public LabelPlacement RightLabelPlacement
        {
            get => _rightLabelPlacement;
            set => Set(() => RightLabelPlacement, ref _rightLabelPlacement, value);
        }

        private double _patternNameSize = PatternNameSizeDefault;
        public double PatternNameSize
        {
            get => _patternNameSize;
            // Clamps to a floor of 0.0625 instead of falling back to the default: setting 0.01
            // stores 0.0625, and 2.0 is kept.
            set => Set(() => PatternNameSize, ref _patternNameSize, System.Math.Max(.0625, value));
        }

        private bool _patternNamesEnabled = PatternNamesEnabledDefault;
        public bool PatternNamesEnabled
        {
            get => _patternNamesEnabled;
            set => Set(() => PatternNamesEnabled, ref _patternNamesEnabled, value);
        }

        private SliceMethod _lastSliceMethod = LastSliceMethodDefault;
        public SliceMethod LastSliceMethod
        {
            get => _lastSliceMethod;
            // Remembers the slice method last used, with SliceMethod.Default at the start.
            set => Set(() => LastSliceMethod, ref _lastSliceMethod, value);
        }

        private AlignmentDirection _sliceDirection = SliceDirectionDefault;

        public AlignmentDirection SliceDirection
        {
            get => _sliceDirection;
            set
            {
                // Work happens only on a real change, so assigning the current direction skips the
                // remap, the notifications and the event.
                if (value != _sliceDirection)
                {
                    // Stores first so that VerifyLabelPlacement and the computed headings below
                    // read the new direction.
                    Set(() => SliceDirection, ref _sliceDirection, value);
                    VerifyLabelPlacement();
                    // The headings, placement texts and seam labels are computed from
                    // SliceDirection and have no setters of their own, so they need explicit
                    // notices here to refresh bound views.
                    RaisePropertyChanged(() => LeftLabelHeading);
                    RaisePropertyChanged(() => RightLabelHeading);
                    RaisePropertyChanged(() => LabelPlacementItemsText);
                    RaisePropertyChanged(() => LeftSeamLabel);
                    RaisePropertyChanged(() => RightSeamLabel);
                    // Raised last, once placements and the notices above reflect the new
                    // direction.
                    SliceDirectionChanged?.Invoke(this, System.EventArgs.Empty);
                }
            }
        }
        // Event to notify when the slice direction changes.
        public event System.EventHandler SliceDirectionChanged;
        // Paramters to create a drop down select for the slice direction.
        public IEnumerable<AlignmentDirection> SliceDirections =>
            System.Enum.GetValues(typeof(AlignmentDirection)).Cast<AlignmentDirection>();
        // Properies to keep the labels in sync with the slice direction.
        public string LeftLabelHeading =>
            SliceDirection == AlignmentDirection.Vertical ? Properties.Resources.LeftLabel : Properties.Resources.BottomLabel;
        /// <summary>
        /// Vertical shows the right-label text; any other direction shows the top-label text.
        /// </summary>
        public string RightLabelHeading =>
            SliceDirection == AlignmentDirection.Vertical ? Properties.Resources.RightLabel : Properties.Resources.TopLabel;

        /// <summary>
        /// Lazy caches for the two placement title lists, each built on its first request.
        /// </summary>
        private string[] _verticalPlacementTitles;
        private string[] _horizontalPlacementTitles;
        /// <summary>
        /// Non-vertical directions list Right, Center, Left; vertical lists Top, Center, Bottom.
        /// Each array is built once per instance from the resource strings and then reused on later
        /// reads.
        /// </summary>
        public IEnumerable<string> LabelPlacementItemsText => SliceDirection != AlignmentDirection.Vertical ? _horizontalPlacementTitles ?? (_horizontalPlacementTitles =
            new[]{Properties.Resources.PlacementRight ,Properties.Resources.PlacementCenter,Properties.Resources.PlacementLeft})
            : _verticalPlacementTitles ?? (_verticalPlacementTitles = new[]
           {Properties.Resources.PlacementTop, Properties.Resources.PlacementCenter, Properties.Resources.PlacementBottom});
        /// <summary>
        /// Vertical shows the left-seam text; any other direction shows the bottom-seam text.
        /// </summary>
        public string LeftSeamLabel => SliceDirection == AlignmentDirection.Vertical ? Properties.Resources.LeftSeam : Properties.Resources.BottomSeam;
        /// <summary>
        /// Vertical shows the right-seam text; any other direction shows the top-seam text.
        /// </summary>
        public string RightSeamLabel => SliceDirection == AlignmentDirection.Vertical ? Properties.Resources.RightSeam : Properties.Resources.TopSeam;

        public void CopyFrom<T>(T dataSource)
        {
            // The `as` cast hands null to AtomicReflectionUtilities.CopyFrom when dataSource is
            // not a SlicerSettings; otherwise that call copies from the source into this instance.
            AtomicReflectionUtilities.CopyFrom(dataSource as SlicerSettings, this);
        }
    }
}
