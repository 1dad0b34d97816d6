namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Names under which the parts of a pattern visual are kept in its named render descriptions.
    /// </summary>
    public enum PatternElement
    {
        Pattern,
        Perimeter,
        Centermark,
        PlacementGroup,
        PickupLabel,
        Label,
        FlipHorizontal,
        FlipVertical,
        FlipHorizontalAndVertical,
        ReferencePattern,
        ShadowIndicator
    }
}
