namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Zoomable fits the whole plot in view; Scrollable lets the user pan and zoom.
    /// </summary>
    public enum PlottingViewMode
    {
        /// <summary>Zoom to fit</summary>
        Zoomable,

        /// <summary>Pan and Zoom</summary>
        Scrollable
    }
}
