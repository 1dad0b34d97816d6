namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines methods that provide access to window level operations.
    /// </summary>
    public interface IWindow
    {
        /// <summary>
        /// Closes the window.
        /// </summary>
        void Close();
    }
}
