/*
 * Extension helpers that decide which entities can carry an alignment layer, and that search
 * entities' secondary layers for one. Lines, open polylines and open splines count as alignable.
 * GetMaxAlignmentLayer scans every continuous entity of each pattern for the highest layer order.
 * The lookups stop at the first matching layer or entity.
 */
using System.Collections.Generic;

namespace Quaneren.Core.Entities.Extensions
{ 
    public static class AlignmentLayerExtensions 
    {
        /// <summary>
        /// Closed poly and spline entities are excluded, as is every type not listed; for example,
        /// a closed PolyEntity gives false.
        /// </summary>
        public static bool IsAlignableEntity(this Entity entity)
        {
            switch (entity)
            {
                case LineEntity _:
                    return true;
                case PolyEntity pe:
                    return !pe.IsClosed;
                case SplineEntity se:
                    return !se.IsClosed;
                default:
                    return false;
            }
        }

        public static bool HasAlignmentLayer(this IEnumerable<Entity> entities, AlignmentLayer alignmentLayer)
        {
            // A null sequence is treated as having no match instead of being enumerated.
            if (entities == null) { return false; } 

            foreach(var entity in entities)
            {
                if (entity.HasAlignmentLayer(alignmentLayer)) { return true; }
            }

            return false;
        }

        public static int GetMaxAlignmentLayer(this IEnumerable<Pattern> patterns)
        {
            // The result stays -1 when no alignable entity carries an alignment layer, including
            // for an empty pattern list; orders 0 and 2 on two entities give 2.
            int maxAlignmentLayer = -1;

            foreach(var pattern in patterns)
            {
                foreach(var entity in pattern.Entities.ContinuousEntities)
                {
                    if (entity.IsAlignableEntity())
                    {
                        var alignmentLayer = entity.GetAlignmentLayer();
                        // Entities without an alignment layer map to -1, so they never raise the
                        // maximum.
                        var order = alignmentLayer?.Order ?? -1; 

                        if(order > maxAlignmentLayer)
                        { 
                            maxAlignmentLayer = order;
                        }
                    }
                }
            }

            return maxAlignmentLayer;
        }

        /// <summary>
        /// Only the first alignment layer among the secondary layers is returned, so
        /// GetMaxAlignmentLayer sees just that one order per entity.
        /// </summary>
        private static AlignmentLayer GetAlignmentLayer(this Entity entity)
        {
            foreach(var layer in entity.SecondaryLayers)
            {
                if (AlignmentLayer.IsAlignmentLayer(layer))
                {
                    return (AlignmentLayer)layer; 
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entity carrying the given layer, or null when none matches.
        /// </summary>
        public static Entity GetAlignmentEntity(this IEnumerable<Entity> entities, AlignmentLayer alignmentLayer)
        {
            foreach (var entity in entities)
            {
                if (entity.HasAlignmentLayer(alignmentLayer)) { return entity; }
            }

            return null;
        }
    
        public static bool HasAlignmentLayer(this Entity entity, AlignmentLayer alignmentLayer)
        {
            foreach(var layer in entity.SecondaryLayers)
            {
                // The two-argument IsAlignmentLayer does the match against the requested layer,
                // while the overload below accepts any alignment layer.
                if(AlignmentLayer.IsAlignmentLayer(layer, alignmentLayer)) { return true; }
            }

            return false;
        }

        public static bool HasAlignmentLayer(this Entity entity)
        {
            foreach (var layer in entity.SecondaryLayers)
            {
                if (AlignmentLayer.IsAlignmentLayer(layer)) { return true; }
            }

            return false;
        }
    }
}
