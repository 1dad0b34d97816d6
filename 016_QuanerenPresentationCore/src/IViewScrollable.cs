namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Interface indicating a view can be scrolled.
    /// </summary>
    /// <remarks>
    /// See use by <see cref="ViewProvider"/> class for showing modeless dialogs with scrolling capability.
    /// </remarks>
    public interface IViewScrollable
    {
        /// <summary>
        /// True when the view should be hosted with scrolling.
        /// </summary>
        bool IsScrollingEnabled { get; }
    }
}
