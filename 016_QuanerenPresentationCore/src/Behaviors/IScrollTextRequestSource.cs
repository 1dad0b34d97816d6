using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Interface for a source object to invoke a request to scroll a host view.
    /// </summary>
    public interface IScrollTextRequestSource
    {
        /// <summary>
        /// Raised to ask the host view to scroll its text to a line number.
        /// </summary>
        event EventHandler<ScrollTextToLineNumberRequestedEventArgs> ScrollTextToLineNumberRequested;
    }
}
