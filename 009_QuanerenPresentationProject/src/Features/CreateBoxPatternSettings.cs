/*
 * Holds the choices for creating a box pattern: name, width and height, quota, corner rounding, an
 * optional text entity and an optional seam, plus tool references for the outline, seam and text.
 * Each persisted value has a default, a backing field set from it, a property that assigns through
 * Set with a change notification, and a static AtomicElement tying the field name and default to a
 * version-1 XML reader and builder. The Selected*Tool properties turn Tool objects from
 * SettingsSource's tool collection into the stored ToolReference values, and assigning
 * SettingsSource rebuilds the tool lists and re-resolves the selections.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using CreateBoxPatternSettingsXml = Quaneren.Presentation.Project.Features.CreateBoxPatternSettingsXml;

namespace Quaneren.Presentation.Project.Features
{
    public class CreateBoxPatternSettings : SettingsBase
    {
        /// <summary>
        /// Lazily built lists behind PatternTools and TextTools; null means the list is rebuilt on
        /// its next read, which RefreshTools relies on.
        /// </summary>
        private List<Tool> _patternTools;
        /// <summary>
        /// Selections are held as Tool objects, while the persisted choice lives in the matching
        /// ToolReference fields further down.
        /// </summary>
        private Tool _selectedPatternTool;
        private Tool _selectedSeamTool;
        private List<Tool> _textTools;
        private Tool _selectedTextTool;
        /// <summary>
        /// Cached on first read from the current SettingsSource's tool collection; later changes to
        /// SettingsSource clear this list so it is rebuilt on next read, and raise a change notification for it.
        /// </summary>
        public IEnumerable<Tool> PatternTools => _patternTools ?? (_patternTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(LineEntity), SettingsSource.ToolCollection).ToList());
        public Tool SelectedPatternTool
        {
            get => _selectedPatternTool;
            set
            {
                Set(() => SelectedPatternTool, ref _selectedPatternTool, value);
                // A null selection leaves PatternTool unchanged; a non-null one needs
                // SettingsSource to be set, because its tool collection converts the Tool into the
                // stored reference.
                if (value != null) PatternTool = SettingsSource.ToolCollection.GetToolReference(value);
            }
        }
        public Tool SelectedSeamTool
        {
            get => _selectedSeamTool;
            set
            {
                Set(() => SelectedSeamTool, ref _selectedSeamTool, value);
                // Same mapping as the pattern tool, writing the seam's ToolReference instead.
                if (value != null) SeamTool = SettingsSource.ToolCollection.GetToolReference(value);
            }
        }
        /// <summary>
        /// Like PatternTools, but filtered to tools for TextEntity; the list is built once per
        /// SettingsSource and then cached.
        /// </summary>
        public IEnumerable<Tool> TextTools => _textTools ?? (_textTools = ProcessTypeUtilities.GetToolsByEntityType(typeof(TextEntity), SettingsSource.ToolCollection).ToList());
        public Tool SelectedTextTool
        {
            get => _selectedTextTool;
            set
            {
                Set(() => SelectedTextTool, ref _selectedTextTool, value);
                if (value != null) TextTool = SettingsSource.ToolCollection.GetToolReference(_selectedTextTool);
            }
        }
        /// <summary>
        /// Runs on each SettingsSource assignment; a null source returns before anything is
        /// cleared, so the previous lists and selections stay as they were.
        /// </summary>
        void RefreshTools()
        {
            if (SettingsSource == null) return;
            _patternTools = null;
            _textTools = null;
            // The getters rebuild the lists from the new source when listeners read them after
            // these notifications.
            RaisePropertyChanged(() => PatternTools);            
            RaisePropertyChanged(() => TextTools);

            // Writes the selection fields directly rather than through their setters, so the
            // stored ToolReference values are not rewritten and no change notification is raised
            // for the Selected* properties; where a reference is null, its selection keeps its
            // previous Tool.
            if (_patternTool != null) _selectedPatternTool = SettingsSource.ToolCollection.GetTool(_patternTool);
            if (_seamTool != null) _selectedSeamTool = SettingsSource.ToolCollection.GetTool(_seamTool);
            if (_textTool != null) _selectedTextTool = SettingsSource.ToolCollection.GetTool(_textTool);            
        }
        public override IPresentationSettingsSource SettingsSource
        {
            get => base.SettingsSource;
            set
            {
                // The base value is assigned first so that RefreshTools reads the tool collection
                // of the new source.
                base.SettingsSource = value;
                RefreshTools();
            }
        }

        public static readonly string PatternNameDefault = "";
        /// <summary>
        /// Registers the field under the name "_patternName" with its default and one version-1
        /// mapping that reads the XML value as a string and writes it as is; the atomic elements
        /// below follow the same shape with their own reader.
        /// </summary>
        public static readonly AtomicElement<string> PatternNameElement = new AtomicElement<string>("_patternName", PatternNameDefault, new[] {
            new AtomicVersion<string>(1, CreateBoxPatternSettingsXml.Constants.V0001.PatternName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs)
        });
        private string _patternName = PatternNameDefault;
        public string PatternName
        {
            get => _patternName;
            set => Set(() => PatternName, ref _patternName, value);
        }
        /// <summary>
        /// Height and Width both default to 5, so a new instance starts with a 5 by 5 size.
        /// </summary>
        public static readonly double HeightDefault = 5;
        public static readonly AtomicElement<double> HeightElement = new AtomicElement<double>("_height", HeightDefault, new[] {
            new AtomicVersion<double>(1, CreateBoxPatternSettingsXml.Constants.V0001.Height, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        });
        private double _height = HeightDefault;
        public double Height
        {
            get => _height;
            set => Set(() => Height, ref _height, value);
        }
        public static readonly double WidthDefault = 5;
        public static readonly AtomicElement<double> WidthElement = new AtomicElement<double>("_width", WidthDefault, new[] {
            new AtomicVersion<double>(1, CreateBoxPatternSettingsXml.Constants.V0001.Width, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        });
        private double _width = WidthDefault;
        public double Width
        {
            get => _width;
            set => Set(() => Width, ref _width, value);
        }
        /// <summary>
        /// An integer count, read with the integer reader, starting at 1.
        /// </summary>
        public static readonly int QuotaDefault = 1;
        public static readonly AtomicElement<int> QuotaElement = new AtomicElement<int>("_quota", QuotaDefault, new[] {
            new AtomicVersion<int>(1, CreateBoxPatternSettingsXml.Constants.V0001.Quota, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs)
        });
        private int _quota = QuotaDefault;
        public int Quota
        {
            get => _quota;
            set => Set(() => Quota, ref _quota, value);
        }
        /// <summary>
        /// Expression-bodied, so each read builds a new Cut reference with 0, and each instance's
        /// _patternTool starts with its own object.
        /// </summary>
        public static ToolReference PatternToolDefault => new ToolReference(ProcessType.Cut, 0);
        /// <summary>
        /// Tool references are read and written through the ToolReferenceXml object and element
        /// builders instead of an AtomicReader and BuildAsIs.
        /// </summary>
        public static readonly AtomicElement<ToolReference> PatternToolElement = new AtomicElement<ToolReference>("_patternTool", PatternToolDefault, new[] {
            new AtomicVersion<ToolReference>(1, CreateBoxPatternSettingsXml.Constants.V0001.PatternTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement)
        });
        private ToolReference _patternTool = PatternToolDefault;
        public ToolReference PatternTool
        {
            get => _patternTool;
            set => Set(() => PatternTool, ref _patternTool, value);
        }
        /// <summary>
        /// Rounding is off by default; CornerRadius is a separate field with default 1 that is kept
        /// whether or not rounding is on.
        /// </summary>
        public static readonly bool RoundCornersDefault = false;
        public static readonly AtomicElement<bool> RoundCornersElement = new AtomicElement<bool>("_roundCorners", RoundCornersDefault, new[] {
            new AtomicVersion<bool>(1, CreateBoxPatternSettingsXml.Constants.V0001.RoundCorners, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        });
        private bool _roundCorners = RoundCornersDefault;
        public bool RoundCorners
        {
            get => _roundCorners;
            set => Set(() => RoundCorners, ref _roundCorners, value);
        }
        public static readonly double CornerRadiusDefault = 1;
        public static readonly AtomicElement<double> CornerRadiusElement = new AtomicElement<double>("_cornerRadius", CornerRadiusDefault, new[] {
            new AtomicVersion<double>(1, CreateBoxPatternSettingsXml.Constants.V0001.CornerRadius, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        });
        private double _cornerRadius = CornerRadiusDefault;
        public double CornerRadius
        {
            get => _cornerRadius;
            set => Set(() => CornerRadius, ref _cornerRadius, value);
        }
        /// <summary>
        /// Text creation is off by default; TextHeight and TextTool keep their values either way.
        /// </summary>
        public static readonly bool CreateTextEntityDefault = false;
        public static readonly AtomicElement<bool> CreateTextEntityElement = new AtomicElement<bool>("_createTextEntity", CreateTextEntityDefault, new[] {
            new AtomicVersion<bool>(1, CreateBoxPatternSettingsXml.Constants.V0001.CreateTextEntity, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        });
        private bool _createTextEntity = CreateTextEntityDefault;
        public bool CreateTextEntity
        {
            get => _createTextEntity;
            set => Set(() => CreateTextEntity, ref _createTextEntity, value);
        }        
        public static readonly double TextHeightDefault = 1;
        public static readonly AtomicElement<double> TextHeightElement = new AtomicElement<double>("_textHeight", TextHeightDefault, new[] {
            new AtomicVersion<double>(1, CreateBoxPatternSettingsXml.Constants.V0001.TextHeight, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        });
        private double _textHeight = TextHeightDefault;
        public double TextHeight
        {
            get => _textHeight;
            set => Set(() => TextHeight, ref _textHeight, value);
        }
        /// <summary>
        /// The default text reference uses ProcessType.Mark, unlike the cut defaults used for the
        /// pattern and seam tools.
        /// </summary>
        public static ToolReference TextToolDefault => new ToolReference(ProcessType.Mark, 0);
        public static readonly AtomicElement<ToolReference> TextToolElement = new AtomicElement<ToolReference>("_textTool", TextToolDefault, new[] {
            new AtomicVersion<ToolReference>(1, CreateBoxPatternSettingsXml.Constants.V0001.TextTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement)
        });
        private ToolReference _textTool = TextToolDefault;
        public ToolReference TextTool
        {
            get => _textTool;
            set => Set(() => TextTool, ref _textTool, value);
        }
        public static readonly bool AddSeamDefault = false;
        public static readonly AtomicElement<bool> AddSeamElement = new AtomicElement<bool>("_addSeam", AddSeamDefault, new[] {
            new AtomicVersion<bool>(1, CreateBoxPatternSettingsXml.Constants.V0001.AddSeam, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs)
        });
        private bool _addSeam = AddSeamDefault;
        public bool AddSeam
        {
            get => _addSeam;
            set => Set(() => AddSeam, ref _addSeam, value);
        }
        /// <summary>
        /// The seam is off by default and its width starts at 0.
        /// </summary>
        public static readonly double SeamWidthDefault = 0;
        public static readonly AtomicElement<double> SeamWidthElement = new AtomicElement<double>("_seamWidth", SeamWidthDefault, new[] {
            new AtomicVersion<double>(1, CreateBoxPatternSettingsXml.Constants.V0001.SeamWidth, AtomicReader.ReadAsDouble, AtomicBuilder.BuildAsIs)
        });
        private double _seamWidth = SeamWidthDefault;
        public double SeamWidth
        {
            get => _seamWidth;
            set => Set(() => SeamWidth, ref _seamWidth, value);
        }
        /// <summary>
        /// Unlike PatternToolDefault, this is a static readonly field, so every instance's
        /// _seamTool starts as the same shared ToolReference object.
        /// </summary>
        public static readonly ToolReference SeamToolDefault = new ToolReference(ProcessType.Cut, 0);
        public static readonly AtomicElement<ToolReference> SeamToolElement = new AtomicElement<ToolReference>("_seamTool", SeamToolDefault, new[] {
            new AtomicVersion<ToolReference>(1, CreateBoxPatternSettingsXml.Constants.V0001.SeamTool, ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement)
        });
        private ToolReference _seamTool = SeamToolDefault;
        public ToolReference SeamTool
        {
            get => _seamTool;
            set => Set(() => SeamTool, ref _seamTool, value);
        }
    }
}
