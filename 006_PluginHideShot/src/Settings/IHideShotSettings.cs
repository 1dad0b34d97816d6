/*
 * Contract for the plug-in's settings: the source they come from, canvas locations, paint brush
 * choices, grade selection, nest and plotting options, spacing defaults and UI flags.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Presentation.Core.Data;
using System;
using System.Windows.Media;

namespace Plugin.HideShot.Settings
{
    public interface IHideShotSettings : ISettingsBase
    {
        IPresentationSettingsSource SettingsSource { get; set; }
        Point2d BackgroundLocation { get; set; }
        Point2d HideLocation { get; set; }
        BrushType PaintToolBrushType { get; set; }
        /// <summary>
        /// The brush type, brush size and selected grade are the only values with a change event
        /// declared here.
        /// </summary>
        event EventHandler PaintToolBrushTypeChanged;
        Color SelectedPaintColor { get; set; }
        double PaintBrushSize { get; set; }
        event EventHandler PaintBrushSizeChanged;
        Guid SelectedGrade { get; set; }
        event EventHandler SelectedGradeChanged;        
        bool RemoveNestAfterPlotting { get; set; }
        bool AskBeforeRemovingNest { get; set; }
        bool GradeUngradedPatternsAsPerfect { get; set; }
        /// <summary>
        /// FillHideWithAGrade and MaxPlotAccelerationPercent are read-only through this interface.
        /// </summary>
        bool FillHideWithAGrade { get; }
        double DefaultInterCopySpacing { get; set; }
        double DefaultEdgeSpacing { get; set; }
        bool ShowWelcomeDialog { get; set; }
        double MaxPlotAccelerationPercent { get; }
        bool AutomaticallyRefreshPerimeter { get; set; }
    }
}
