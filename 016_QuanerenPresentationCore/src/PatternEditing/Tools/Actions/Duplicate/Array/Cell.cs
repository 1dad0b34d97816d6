/*
 * Holds one cell of a duplicated array: its row and column, the spacing used, optional scale data
 * and the entity placed there. Every setter is private, so values are set only in the two
 * constructors.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Duplicate.Array
{
    internal sealed class Cell
    {
        /// <summary>
        /// Leaves IsScaled false and Scale at its type's default value; use the other constructor
        /// when a scale applies.
        /// </summary>
        public Cell(int row, int column, Point2d spacing, Entity entity)
        {
            Row = row;
            Column = column;
            Spacing = spacing;
            Entity = entity;
        }

        public Cell(int row, int column, Point2d spacing, bool isScaled, Point2d scale, Entity entity)
        {
            Row = row;
            Column = column;
            Spacing = spacing;
            IsScaled = isScaled;
            Scale = scale;
            Entity = entity;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public Point2d Spacing { get; private set; }
        public bool IsScaled { get; private set; }
        public Point2d Scale { get; private set; }
        public Entity Entity { get; private set; }
    }
}
