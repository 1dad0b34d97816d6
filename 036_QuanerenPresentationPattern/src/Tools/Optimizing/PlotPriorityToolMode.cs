namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    using System.ComponentModel;

    /// <summary>
    /// Enumeration of modes for plot priority tool.
    /// </summary>
    public enum PlotPriorityToolMode
    {
        /// <summary>
        /// Assign priority by detecting camera hover action.
        /// </summary>
        // ReSharper disable once IdentifierTypo
        [Description(nameof(Properties.Resources.AssignByElementSelection))]
        AssignPriorityBySelection = 0,

        /// <summary>
        /// Assign priority by detecting mouse hover and click action.
        /// </summary>
        [Description(nameof(Properties.Resources.AssignByElementClicking))]
        AssignPriorityByClicking,

        /// <summary>
        /// Change element direction, used for arc, ellipse, etc.
        /// </summary>
        [Description(nameof(Properties.Resources.ChangeElementDirection))]
        ChangingElementDirection
    }
}
