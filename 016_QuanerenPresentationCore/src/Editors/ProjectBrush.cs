namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Keys of the common (not per-tool) brushes of the project and nest editors; see
    /// <see cref="ProjectBrushes"/>.
    /// </summary>
    public enum ProjectBrush
    {
        Transparent,
        Background,
        Centermark,
        BoxPerimeter,
        MaterialStripeLine,
        NestAreaLine,
        NestBiteLine,
        HidePerimeter,
        CopyOutOfBounds,
        CopyOverlapping,
        MaterialFlaw,
        MaterialFlawStroke,
        SpatialGridLine,
        PlacementGroupText,
        PlacementGroupFill,
        PlacementGroupStroke,
        Fiducial,
        MasterFiducial,
        PickupLabel,
        PickupLabelCurrent,
        PickupLabelPrevious,
        PlottingVisualWaiting,
        PlottingVisualStarted,
        PlottingVisualFinished,
        PlottingVisualRecutHovered,
        PlottingVisualRecut
    }
}
