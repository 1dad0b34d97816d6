namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    /// <summary>
    /// Defines focus boxes from <see cref="PointAtDistanceTool"/> used in the keyboard entry box.
    /// </summary>
    public enum PointAtDistanceToolFocusProperty
    {
        /// <summary>
        /// Bridge to the distance DN.
        /// </summary>
        Distance
    }
}
