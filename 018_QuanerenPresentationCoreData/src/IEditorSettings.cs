/*
 * Contract for pattern editor preferences: display, snapping, grid appearance, remembered plotting
 * tools, element explorer sorting and which columns are shown. Per-tool settings are reached
 * through AllSettings or looked up by type with GetSettings. Each IEditorToolSettings can in turn
 * return child settings by type. Both interfaces point back to the IPresentationSettingsSource
 * they belong to.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Data
{
    public interface IEditorSettings
    {
        /// <summary>
        /// Back-reference to the owning settings source; settable here, unlike the read-only one on
        /// IEditorToolSettings.
        /// </summary>
        IPresentationSettingsSource SettingsSource { get; set; }

        IEnumerable<IEditorToolSettings> AllSettings { get; }
        
        /// <summary>
        /// Returns the settings object of type T; T must be a reference type.
        /// </summary>
        T GetSettings<T>() where T : class;

        /// <summary>
        /// The default plotting tool, given both as a Tool object and as a ToolReference.
        /// </summary>
        Tool DefaultPlottingTool { get; }
        ToolReference DefaultPlottingToolReference { get; }

        bool IsShowingGeometryPointSelectionPreview { get; set; }

        double BackgroundPhotoOpacity { get; set; }

        bool NewPatternRemoveEntities { get; set; }

        float ElementHighlightSize { get; set; }

        float PerimeterStrokeDash1 { get; set; }

        float PerimeterStrokeDash2 { get; set; }

        SeamStyle SeamStyle { get; set; }

        double AllowedDurationCreatingIntersectionSnapPoints { get; set; }

        bool IsCreatingSnapPointsFromElementIntersections { get; set; }

        bool IsCreatingSnapPointsFromGuideIntersections { get; set; }

        bool IsCreatingTangentSnapPoints { get; set; }

        bool IsCreatingTangentSnapPointsOnDistanceGuides { get; set; }

        bool IsCreatingPerpendicularSnapPoints { get; set; }

        bool IsCreatingPerpendicularSnapPointsOnGuides { get; set; }

        bool IsAllowingSnappingToGuideCenter { get; set; }

        bool IsAllowingSnappingToGuideLines { get; set; }

        bool IsShowingGrid { get; set; }

        bool IsShowingGridLabels { get; set; }

        bool IsSnappingToGrid { get; set; }

        bool IsHidingCentermarkWithGrid { get; set; }

        /// <summary>
        /// Chooses between the exponential and the normalized-intervals grid spacing formula.
        /// </summary>
        GridScalingFormulaType GridScalingMode { get; set; }

        double GridCellSpacing { get; set; }

        bool IsGridCellSpacingMinimum { get; set; }

        int GridDensity { get; set; }

        bool IsUsingAlternatingColorsOnGridRows { get; set; }

        bool IsUsingAlternatingColorsOnGridColumns { get; set; }

        bool IsSwappingAlternatingColors { get; set; }

        bool IsUsingGridBackdrop { get; set; }

        double GridBackdropOpacity { get; set; }

        string GridFontFamilyName { get; set; }

        float GridFontSize { get; set; }

        List<GridColorPresetSettings> GridColorPresets { get; set; }

        /// <summary>
        /// Held as an int next to the GridColorPresets list rather than as a preset object.
        /// </summary>
        int SelectedGridColorPreset { get; set; }

        double RadialSnappingDelta { get; set; }

        double RadialSnappingMultiplierDivisor { get; set; }

        bool IsRotationSnapping { get; set; }

        double RotationSnappingDelta { get; set; }

        /// <summary>
        /// Remembered tool for each entity kind: point, continuous, text and barcode.
        /// </summary>
        ToolReference LastPointEntityPlottingToolReference { get; set; }

        ToolReference LastContinuousEntityPlottingToolReference { get; set; }

        ToolReference LastTextEntityPlottingToolReference { get; set; }

        ToolReference LastBarcodeEntityPlottingToolReference { get; set; }

        string ElementExplorerSortName { get; set; }

        /// <summary>
        /// Uses System.ComponentModel.ListSortDirection, which is either ascending or descending.
        /// </summary>
        ListSortDirection ElementExplorerSortDirection { get; set; }

        bool KeepElementsHighlightedWhenSelected { get; set; }

        /// <summary>
        /// One of Small, Medium or Large.
        /// </summary>
        PointSize PointSize { get; set; }

        bool IsShowingSnapPointDetectionRadius { get; set; }

        double SnapPointDetectionRadius { get; set; }

        double SnapDistance { get; set; }

        bool IsCreatingOriginals { get; set; }

        bool IsShowingSelectionCenterPoint { get; set; }

        bool IsPreventingCreateOnMouseDown { get; set; }

        bool UseAdvancedExtendTrimTool { get; set; }

        /// <summary>
        /// Read-only through this interface, unlike most neighbouring editor settings.
        /// </summary>
        bool IsRotatingBackgroundImageInRotateAction { get; }

        bool IsPatternCollectionTileLayout { get; set; }

        /// <summary>
        /// One visibility switch for each column of the pattern details view.
        /// </summary>
        bool IsShowingDetailsColumn { get; set; }

        bool IsShowingSeamToolColumn { get; set; }

        bool IsShowingSeamWidthColumn { get; set; }

        bool IsShowingNotchesColumn { get; set; }

        bool IsShowingAnchorsColumn { get; set; }

        bool IsShowingAlignmentColumn { get; set; }

        bool IsShowingRegisterMarkerColumn { get; set; }

        bool IsShowingGroupedColumn { get; set; }

        bool IsShowingPriorityColumn { get; set; }

        bool IsShowingPerimeterColumn { get; set; }

        bool IsShowingPerimeterExcludeColumn { get; set; }

        bool IsCreatingSingleNotchesFreehand { get; set; }
    }

    /// <summary>
    /// Settings tied to one tool type: ToolType says which tool, and GetChildSettings fetches
    /// nested settings by type, again restricted to reference types.
    /// </summary>
    public interface IEditorToolSettings
    {
        IPresentationSettingsSource SettingsSource { get; }

        Type ToolType { get; }

        T GetChildSettings<T>() where T : class;
    }
}
