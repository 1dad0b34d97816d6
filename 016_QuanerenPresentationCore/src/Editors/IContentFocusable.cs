using System;

namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines an item that can find the editor that hosts itself and has an event to request focus.
    /// </summary>
    public interface IContentFocusable
    {
        /// <summary>
        /// Gets the editor hosting the item.
        /// </summary>
        IPatternEditor Editor { get; }

        /// <summary>
        /// Occurs when focus is requested.
        /// </summary>
        event EventHandler FocusRequested;

        /// <summary>
        /// Requests focus on the item.
        /// </summary>
        void Focus();
        
        /// <summary>
        /// Requests focus with an argument.
        /// </summary>
        /// <param name="state">The user data needing after focusing.</param>
        void Focus(object state);
    }
}
