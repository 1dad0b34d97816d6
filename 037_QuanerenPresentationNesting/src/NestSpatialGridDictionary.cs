/*
 * Maps nests to the spatial grids of their copies, and can move a grid from an old nest key to a
 * new one.
 */
using Quaneren.Presentation.Core.Editors;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using System.Collections.Generic;

namespace Quaneren.Presentation.Nesting
{
    public class NestSpatialGridDictionary : Dictionary<Nest, SpatialGrid<Copy>>
    {
        public void ReplaceNest(Nest oldNest, Nest newNest)
        {
            // The indexer throws if oldNest is not a key. Add throws if newNest is already a key,
            // and by then oldNest has already been removed.
            var grid = this[oldNest];
            this.Remove(oldNest);
            this.Add(newNest, grid);
        }
    }
}
