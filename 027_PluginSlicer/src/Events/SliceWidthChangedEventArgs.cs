/*
 * Carries a left and a right slice width as event data, fixed once built.
 */
using System;

namespace Plugin.Slicer.Events
{
    public class SliceWidthChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores both widths exactly as passed, with no range or sign check.
        /// </summary>
        public SliceWidthChangedEventArgs(double leftSliceWidth, double rightSliceWidth)
        {
            this.LeftSliceWidth = leftSliceWidth;
            this.RightSliceWidth = rightSliceWidth;
        }

        /// <summary>
        /// Private setters leave these values read-only to handlers.
        /// </summary>
        public double LeftSliceWidth { get; private set; }
        public double RightSliceWidth { get; private set; }
    }
}
