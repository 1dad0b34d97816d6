using Quaneren.Presentation.Core.Data;
using Quaneren.Core;
using Quaneren.Core.Plotting;

using System.Collections.Generic;
using Quaneren.Presentation.Pattern.Tools.Editing;
using Quaneren.Presentation.Pattern.Tools.Actions;
using Quaneren.Presentation.Pattern.Tools.Guides;
using Quaneren.Presentation.Pattern.Tools.Optimizing;
using Quaneren.Presentation.Pattern.Tools.Replacing;

namespace Quaneren.Presentation.Pattern
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public partial class PatternEditorSettings
        : SettingsBase, IEditorSettings, ISettingsBase
    {
        /// <summary>
        ///   Gets the current Polar Array Tool Settings
        /// </summary>
        public DuplicatePolarArrayToolSettings DuplicatePolarArrayToolSettings
            => GetByKeyOrDefault(nameof(DuplicatePolarArrayToolSettings), () => DuplicatePolarArrayToolSettingsDefault);

        /// <summary>
        ///   Gets the current Convert to Spline Tool Settings
        /// </summary>
        public ConvertToSplineToolSettings ConvertToSplineToolSettings
            => GetByKeyOrDefault(nameof(ConvertToSplineToolSettings), () => ConvertToSplineToolSettingsDefault);

        /// <summary>
        ///   Gets the current Arc Fit Tool Settings
        /// </summary>
        public ArcFitToolSettings ArcFitToolSettings
            => GetByKeyOrDefault(nameof(ArcFitToolSettings), () => ArcFitToolSettingsDefault);

        /// <summary>
        ///   Gets the current Arc Offset Tool Settings
        /// </summary>
        public ArcOffsetToolSettings ArcOffsetToolSettings
            => GetByKeyOrDefault(nameof(ArcOffsetToolSettings), () => ArcOffsetToolSettingsDefault);

        /// <summary>
        ///   Gets the current Convert to Bezier Tool Settings
        /// </summary>
        public ConvertToBezierToolSettings ConvertToBezierToolSettings
            => GetByKeyOrDefault(nameof(ConvertToBezierToolSettings), () => ConvertToBezierToolSettingsDefault);

        /// <summary>
        ///   Gets the current Bezier Fit Tool Settings
        /// </summary>
        public BezierFitToolSettings BezierFitToolSettings
            => GetByKeyOrDefault(nameof(BezierFitToolSettings), () => BezierFitToolSettingsDefault);

        /// <summary>
        ///   Gets the current Arc Fillet Tool Settings
        /// </summary>
        public ArcFilletToolSettings ArcFilletToolSettings
            => GetByKeyOrDefault(nameof(ArcFilletToolSettings), () => ArcFilletToolSettingsDefault);

        /// <summary>
        /// Gets the current Bezier Fillet tool settings
        /// </summary>
        public BezierFilletToolSettings BezierFilletToolSettings
            => GetByKeyOrDefault(nameof(BezierFilletToolSettings), () => BezierFilletToolSettingsDefault);

        /// <summary>
        ///   Gets the current Angle Guide Tool Settings
        /// </summary>
        public AngleGuideToolSettings AngleGuideToolSettings
            => GetByKeyOrDefault(nameof(AngleGuideToolSettings), () => AngleGuideToolSettingsDefault);

        /// <summary>
        ///   Gets the current Distance Guide Tool Settings
        /// </summary>
        public DistanceGuideToolSettings DistanceGuideToolSettings
            => GetByKeyOrDefault(nameof(DistanceGuideToolSettings), () => DistanceGuideToolSettingsDefault);

        /// <summary>
        ///   Gets the current Tangent Guide Tool Settings
        /// </summary>
        public TangentGuideToolSettings TangentGuideToolSettings
            => GetByKeyOrDefault(nameof(TangentGuideToolSettings), () => TangentGuideToolSettingsDefault);

        /// <summary>
        ///   Gets the current Plot Priority Tool Settings
        /// </summary>
        public PlotPriorityToolSettings PlotPriorityToolSettings
            => GetByKeyOrDefault(nameof(PlotPriorityToolSettings), () => PlotPriorityToolSettingsDefault);

        #region Grid Preset Colors

        /// <summary>
        ///     Gets the current grid color presets.
        /// </summary>
        public List<GridColorPresetSettings> GridColorPresets
            => GetByKeyOrDefault(nameof(GridColorPresets), () => GridColorPresetsDefault);

        #endregion

        #region Tool References

        /// <summary>
        ///   Gets the view last point entity plotting tool reference current settings
        /// </summary>
        public ToolReference LastPointEntityPlottingToolReference
        {
            // The saved value is looked up by the property name via nameof, so renaming this
            // property changes the key and earlier saved values are no longer found; the default
            // is then returned.
            get => GetByKeyOrDefault(nameof(LastPointEntityPlottingToolReference), () => LastPointEntityPlottingToolReferenceDefault);
            // Stores under the same nameof key the getter reads, so the getter returns this value
            // instead of the default from then on.
            set => SetForKey(nameof(LastPointEntityPlottingToolReference), value);
        }

        /// <summary>
        ///   Gets the view last continuous entity plotting tool reference current settings
        /// </summary>
        public ToolReference LastContinuousEntityPlottingToolReference
        {
            // The default is passed as a lambda, so it is only evaluated when no value has been
            // saved under this key.
            get => GetByKeyOrDefault(nameof(LastContinuousEntityPlottingToolReference), () => LastContinuousEntityPlottingToolReferenceDefault);
            // Setter and getter must share one key; giving either a literal string instead of
            // nameof would let them drift apart on a rename.
            set => SetForKey(nameof(LastContinuousEntityPlottingToolReference), value);
        }

        /// <summary>
        ///   Gets the view last text entity plotting tool reference current settings
        /// </summary>
        public ToolReference LastTextEntityPlottingToolReference
        {
            // Each entity kind keeps its own key, so choosing a tool for text entities leaves the
            // point, continuous and barcode choices unchanged.
            get => GetByKeyOrDefault(nameof(LastTextEntityPlottingToolReference), () => LastTextEntityPlottingToolReferenceDefault);
            // Writes only the text entity tool reference; the other three tool references are
            // stored under separate keys.
            set => SetForKey(nameof(LastTextEntityPlottingToolReference), value);
        }

        /// <summary>
        ///   Gets the view last barcode entity plotting tool reference current settings
        /// </summary>
        public ToolReference LastBarcodeEntityPlottingToolReference
        {
            // Falls back to the barcode default until a tool has been set for barcode entities.
            get => GetByKeyOrDefault(nameof(LastBarcodeEntityPlottingToolReference), () => LastBarcodeEntityPlottingToolReferenceDefault);
            // The key is the property name, so it must stay distinct from the other tool reference
            // names in this class to keep the four settings apart.
            set => SetForKey(nameof(LastBarcodeEntityPlottingToolReference), value);
        }

        #endregion
    }
}
