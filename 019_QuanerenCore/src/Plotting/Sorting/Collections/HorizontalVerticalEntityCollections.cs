/*
 * Stores plotting entities already split by the caller into discrete entities, continuous
 * entities, and horizontal, vertical and non-axial lines.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;

namespace Quaneren.Core.Plotting.Sorting.Collections
{
    public class HorizontalVerticalEntityCollections
    {
        public HorizontalVerticalEntityCollections(
            IEnumerable<Entity> discrete,
            IEnumerable<ContinuousEntity> continuousEntities,
            IEnumerable<LineEntity> horizontalLines,
            IEnumerable<LineEntity> verticalLines,
            IEnumerable<LineEntity> nonAxialLines
            )
        {
            // Each sequence is copied into its own list, so later changes to the caller's
            // sequences don't show here; the get-only properties still expose these lists for
            // in-place edits.
            DiscreteEntities = new List<Entity>(discrete);
            ContinuousEntities = new List<ContinuousEntity>(continuousEntities);
            HorizontalLines = new List<LineEntity>(horizontalLines);
            VerticalLines = new List<LineEntity>(verticalLines);
            NonAxialLines = new List<LineEntity>(nonAxialLines);
        }

        public List<ContinuousEntity> ContinuousEntities { get; }

        public List<Entity> DiscreteEntities { get; }
        public List<LineEntity> HorizontalLines { get; }
        public List<LineEntity> VerticalLines { get; }

        public List<LineEntity> NonAxialLines { get; }
    }

}    
