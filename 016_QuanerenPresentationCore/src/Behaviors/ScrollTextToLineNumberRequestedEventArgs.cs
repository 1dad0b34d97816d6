using System;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Request to scroll a text view to the given line.
    /// </summary>
    public class ScrollTextToLineNumberRequestedEventArgs : EventArgs
    {
        public ScrollTextToLineNumberRequestedEventArgs(int lineNumber)
        {
            LineNumber = lineNumber;
        }

        public int LineNumber { get; }
    }
}
