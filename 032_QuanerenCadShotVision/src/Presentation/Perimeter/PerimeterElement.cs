/*
 * Base for elements that sit on a pattern perimeter. Besides the location and id kept by
 * IdElement, it records the owning pattern and entity ids. Selectors use the pattern id to find
 * the pattern location and add it to the element's own location.
 */
using System;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;

namespace Quaneren.CadShotVision.Presentation.Perimeter
{
    public abstract class PerimeterElement : IdElement
    {
        protected PerimeterElement(

            Guid parentPatternId,
            Guid parentEntityId,
            Point2d location,
            Guid? id = default) : base(location, id)
        {
            ParentPatternId = parentPatternId;
            ParentEntityId = parentEntityId;
        }

        public Guid ParentPatternId { get; }

        public Guid ParentEntityId { get; }
    }
}
