using System;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting.SimpleNester
{
    /// <summary>
    /// A copy placed by its bounds in the nest. Copies belong to no group, so the group is not used.
    /// </summary>
    public class NestableCopy : Nestable<Copy>
    {
        public NestableCopy(Copy copy) : base(copy)
        {
        }

        public override RectangularBounds GetBounds()
        {
            return Value.GetBounds();
        }

        public override Nestable<Copy> Place(Point2d offset, Guid? group)
        {
            return new NestableCopy(Value.WithLocation(Value.Location + offset));
        }
    }
}
