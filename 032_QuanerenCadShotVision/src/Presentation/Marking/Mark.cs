/*
 * An immutable marker at a location with a fixed MarkType; moving it builds a new Mark through
 * With rather than changing this one.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;
using SharpDX;
using System;

namespace Quaneren.CadShotVision.Presentation.Marking
{
    /// <summary>
    /// Represents a pattern, hole, or table reference.
    /// </summary>
    internal sealed class Mark : CadShotElement
    {
        internal Mark( Point2d location, MarkType type ) : base( location )
        {
            Type = type;
        }

        public MarkType Type { get; }

        /// <summary>
        /// Table marks are the only type limited to one instance; pattern and hole marks allow
        /// several.
        /// </summary>
        public override bool CanHaveMultipleInstances => Type != MarkType.Table;

        public override bool CanBeRemoved => true;

        public override ElementType ElementType => ElementType.Mark;

        public override Element With( Point2d location )
        {
            return new Mark( location, Type );
        }
    }
}
