using System;
using System.Windows;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Represents <see cref="EventArgs"/> containing content in place of <see cref="RoutedEventArgs"/>
    /// </summary>
    public class ContentEventArgs : EventArgs
    {
        #region Variables

        private readonly object _content;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// Instantiates a new <see cref="ContentEventArgs"/> containing the specified content.
        /// </summary>
        public ContentEventArgs(object content)
        {
            // Content may be null; nothing here checks it.
            _content = content;
        }

        #endregion

        #region Properties

        public object Content
        {
            get { return _content; }
        }
        #endregion
    }
}
