using System;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// A pattern placed by its presentation bounds (rotated, at its location).
    /// </summary>
    public class NestablePattern : Nestable<Core.Pattern>
    {
        public NestablePattern(Core.Pattern pattern) : base(pattern)
        {
        }

        public override RectangularBounds GetBounds()
        {
            return Value.GetPresentationBounds();
        }

        public override Nestable<Core.Pattern> Place(Point2d offset, Guid? group)
        {
            return new NestablePattern(Value.With(location: Value.Location + offset, group: group));
        }
    }
}
