namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// A container that can activate keyboard focus on it's contents.
    /// </summary>
    public interface IFocusableContentHost
    {
        /// <summary>
        /// Attempts to move keyboard focus to the given or current panel content.
        /// </summary>
        /// <param name="panelContentType">Optional. The panel content to focus. If <c>null</c> this operates on the current panel content.</param>
        void TryFocusContent(object panelContentType = null);
    }
}
