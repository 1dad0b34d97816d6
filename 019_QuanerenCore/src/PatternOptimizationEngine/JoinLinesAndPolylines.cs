using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;

namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Joins lines and polylines whose ends meet into single polylines, layer by layer.
    /// </summary>
    public static class JoinLinesAndPolylines
    {
        /// <summary>
        /// Returns the joined polylines and the entities they replace; both are empty when nothing
        /// joins.
        /// </summary>
        public static (List<ContinuousEntity> Joined, List<ContinuousEntity> Removed) Join(EntityCollection entities)
        {
            var joined = new List<ContinuousEntity>();
            var removed = new List<ContinuousEntity>();

            var candidates = entities.ContinuousEntities.Where(e => e is LineEntity || e is PolyEntity);
            foreach (var layerGroup in candidates.GroupBy(e => e.Layer))
            {
                var paths = layerGroup.ToList().GetPathsForMerging(Entity.JoinTolerance);
                var originals = paths.Originals.ToList();
                var index = 0;
                foreach (var path in paths)
                {
                    var pathOriginals = originals.Skip(index).Take(path.Count).ToList();
                    index += path.Count;
                    if (path.Count < 2)
                    {
                        continue;
                    }
                    joined.Add(path.JoinLines());
                    removed.AddRange(pathOriginals);
                }
            }

            return (joined, removed);
        }
    }
}
