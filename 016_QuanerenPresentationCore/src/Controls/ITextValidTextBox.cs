using System;
using System.Windows;

namespace Quaneren.Presentation.Core.Controls
{
    /// <summary>
    /// Defines members for text boxes that validate text before editing is allowed.
    /// </summary>
    public interface ITextValidTextBox
    {
        /// <summary>
        /// Determines whether the text is valid.
        /// </summary>
        bool IsTextValid { get; set; }

        /// <summary>
        /// Validity state changed event.
        /// </summary>
        event EventHandler IsTextValidChanged;

        /// <summary>
        /// Occurs when the text box is unloaded.
        /// </summary>
        event RoutedEventHandler Unloaded;
    }
}
