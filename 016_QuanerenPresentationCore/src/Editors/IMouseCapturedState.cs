namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Interface that indicates a class that should have a re-captured cursor.
    /// </summary>
    public interface IMouseCapturedState
    {
        /// <summary>
        /// Gets the cursor to be re-captured against the mouse.
        /// </summary>
        object RecaptureCursor { get; }
    }
}
