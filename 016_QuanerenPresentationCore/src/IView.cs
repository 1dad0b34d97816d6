namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines a view that can release its resources.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Cleans up the view.
        /// </summary>
        void Cleanup();
    }
}
