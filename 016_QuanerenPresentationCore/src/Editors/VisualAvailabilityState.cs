namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// How a visual shows its availability to the current tool.
    /// </summary>
    public enum VisualAvailabilityState
    {
        Normal,
        Enabled,
        Disabled,
        Active,
        Selected,
        Hidden
    }
}
