using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Nesting.Pattern
{
    public class CopyCollection : List<Copy>, IRectangularBoundsProvider
    {
        /// <summary>
        /// Get the overall bounds of this collection of copies
        /// </summary>
        public RectangularBounds GetBounds()
        {
            // Recomputed from the current copies on each call, so it follows later changes.
            return new RectangularBounds((IEnumerable<Copy>)this);
        }

        public CopyCollection()
        {
        }

        public CopyCollection(IEnumerable<Copy> copies) : base(copies)
        {
        }

        /// <summary>
        /// Clone will clone each of the member copies.
        /// </summary>
        public CopyCollection Clone()
        {
            var newCopies = new List<Copy>();
            foreach(var copy in this)
            {
                // Keeps order and holds each copy's Clone result, not the originals.
                newCopies.Add(copy.Clone());
            }
            return new CopyCollection(newCopies);
        }
    }
}
