/*
 * Event data holding a fixed set of Direct2D brushes, the scalable and constant brush groups, and
 * a flag saying whether the brushes were cloned, all exposed through get-only properties.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using SharpDX.Direct2D1;

    public class BrushesRequestedEventArgs : EventArgs
    {
        public BrushesRequestedEventArgs(IEnumerable<Brush> brushes, ScalableBrushes scalableBrushes, ConstantBrushes constantBrushes, bool isBrushesCloned)
        {
            // Copies the sequence into a new list before wrapping it read-only, so later changes
            // to the caller's collection don't show here; a null brushes argument makes ToList
            // throw ArgumentNullException.
            this.Brushes = brushes.ToList().AsReadOnly();
            this.ScalableBrushes = scalableBrushes;
            this.ConstantBrushes = constantBrushes;
            this.IsBrushesCloned = isBrushesCloned;
        }

        public ReadOnlyCollection<Brush> Brushes { get; }

        public ScalableBrushes ScalableBrushes { get; }

        public ConstantBrushes ConstantBrushes { get; }

        public bool IsBrushesCloned { get; }
    }
}
