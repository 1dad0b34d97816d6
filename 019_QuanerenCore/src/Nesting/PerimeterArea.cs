using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Nesting
{
    /// <summary>
    /// An area of the material given only by its outline, such as a part of a hide's bounds that lies
    /// outside the hide.
    /// </summary>
    public class PerimeterArea : IPerimeterProvider
    {
        private readonly Poly2d _perimeter;

        public PerimeterArea(Poly2d perimeter)
        {
            _perimeter = perimeter;
        }

        public PerimeterType PerimeterType => PerimeterType.Derived;

        public PerimeterOptions PerimeterOptions => new PerimeterOptions(true);

        public Poly2d GetNestingPerimeter()
        {
            return _perimeter;
        }

        /// <summary>
        /// The outline as one closed entity on the default layer, with no internals.
        /// </summary>
        public PerimeterResult GetPerimeterResult()
        {
            var outline = new PolyEntity(Layer.DefaultLayer, new List<Layer>().AsReadOnly(), _perimeter, Seam.EmptySeam, new List<DynamicEntity>().AsReadOnly());
            return new PerimeterResult(new List<ContinuousEntity> { outline }.AsReadOnly(), new List<Entity>().AsReadOnly());
        }
    }
}
