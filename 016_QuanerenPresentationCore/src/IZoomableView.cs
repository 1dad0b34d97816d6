namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines methods that support zooming content in a view.
    /// </summary>
    public interface IZoomableView
    {
        /// <summary>
        /// Adjusts the zoom of the view to show all content.
        /// </summary>
        void ZoomAll();

        /// <summary>
        /// Determines whether the view is able to zoom all content.
        /// </summary>
        bool CanZoomAll();

        /// <summary>
        /// Adjusts the zoom of the view to show all selected content.
        /// </summary>
        void ZoomSelected();

        /// <summary>
        /// Determines whether the view is able to view selected content.
        /// </summary>
        bool CanZoomSelected();
    }
}
