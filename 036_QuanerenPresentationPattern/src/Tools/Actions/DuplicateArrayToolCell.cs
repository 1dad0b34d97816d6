/*
 * An immutable record of one cell in a duplicate array: the entity placed there, its row and
 * column, the spacing, and optional scaling.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    internal sealed class DuplicateArrayToolCell
    {
        public DuplicateArrayToolCell(
            Entity entity,
            int row,
            int column,
            Point2d spacing,
            bool isScaled = false,
            Point2d? scaleFactor = null)
        {
            Entity = entity;

            Row = row;
            Column = column;
            Spacing = spacing;

            IsScaled = isScaled;

            // A null scale factor becomes Point2d.Zero, so callers never have to handle a missing
            // value even when IsScaled is false.
            ScaleFactors = scaleFactor ?? Point2d.Zero;
        }


        public Entity Entity { get; }


        public int Row { get; }
        public int Column { get; }
        public Point2d Spacing { get; }

        public bool IsScaled { get; }

        public Point2d ScaleFactors { get; }
    }
}
