using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

namespace Quaneren.Core
{
    /// <summary>The LayerUtilities class contains convenience methods for managing the layers present on entities in patterns.</summary>
    public static class LayerUtilities
    {
        /// <summary>Gets a read-only collection of the entity's secondary layers without the alignment layer.</summary>
        /// <returns>A <see cref="ReadOnlyCollection{T}" /> containing the entity's secondary layers without the alignment layer.</returns>
        private static ReadOnlyCollection<Layer> GetSecondaryLayersWithoutAlignmentLayer(Entity entity)
        {
            // The alignment layer is left out so the duplicated entity does not carry it over.
            // ToList makes a snapshot, so later changes to the source entity do not show through.
            return entity.SecondaryLayers.Where(l => !(l is AlignmentLayer)).ToList().AsReadOnly();
        }

        /// <summary>
        ///     Gets the layer in the tool map that corresponds to the low-level model layer. This may return the reference
        ///     layer if there is no corresponding layer in the tool map.
        /// </summary>
        /// <param name="layer">The layer for which to find the corresponding tool map layer.</param>
        /// <param name="oldToolReferenceMap">
        ///     A map containing the tool references from which a layer was
        ///     created and that are still present in the repository.
        /// </param>
        /// <param name="toolMap">The tool map in which to search.</param>
        /// <param name="toolCollection">A map containing the tools referenced by the specified layer.</param>
        /// <param name="referenceLayer">The reference layer of the tool map.</param>
        /// <returns>The layer in the tool map that corresponds to the specified low-level model layer.</returns>
        private static Layer GetExistingLayer(
            Layer layer,
            IReadOnlyDictionary<Layer, ToolReference> oldToolReferenceMap,
            ToolMap toolMap,
            ToolCollection toolCollection,
            Layer referenceLayer)
        {
            // First, check the tool map for an identical match.
            int identicalLayerIndex = toolMap.Keys.IndexOf(layer);

            // IndexOf uses the layer's own equality. The instance returned is the one held in the
            // tool map, not the argument, so callers always end up with tool map instances.
            if (identicalLayerIndex >= 0)
            {
                return toolMap.Keys.ElementAt(identicalLayerIndex);
            }

            // Next, check the original reference layer for a match.
            if (oldToolReferenceMap.TryGetValue(layer, out ToolReference valueForkey))
            {
                // The layer's original tool is looked up again so a layer that was renamed or
                // re-identified still resolves to whichever tool map layer now uses that tool.
                Tool tool = toolCollection.GetTool(valueForkey);
                Layer oldLayer = toolMap.GetLayer(tool);

                // A null here means the tool is no longer assigned to any layer of the map. Lookup
                // then falls through to the ID and name matches.
                if (oldLayer != null)
                {
                    return oldLayer;
                }
            }

            // Identical match wasn't found.
            return toolMap.Keys.FirstOrDefault(l => l.Id == layer.Id) ?? // Next, search by ID.
                   toolMap.Keys.FirstOrDefault(l => l.Name == layer.Name) ?? // Last, search by name.
                   referenceLayer; // If not found, use the reference layer.
        }

        /// <summary>
        ///     Gets a dynamic entity with a layer from the tool map that corresponds to the dynamic entity's low-level model
        ///     layer. The dynamic entity must be an anchor or a notch since those are the only types that have layers.
        /// </summary>
        /// <param name="dynamicEntity">The dynamic entity which to duplicate.</param>
        /// <param name="oldToolReferenceMap">
        ///     A map containing the tool references from which a layer was
        ///     created and that are still present in the repository.
        /// </param>
        /// <param name="toolMap">The tool map in which to search.</param>
        /// <param name="toolCollection">A map containing the tools referenced by the specified layer.</param>
        /// <param name="referenceLayer">The reference layer of the tool map.</param>
        /// <returns>A new dynamic entity with the tool map layer.</returns>
        private static DynamicEntity GetDynamicEntityWithExistingLayer(
            DynamicEntity dynamicEntity,
            IReadOnlyDictionary<Layer, ToolReference> oldToolReferenceMap,
            ToolMap toolMap,
            ToolCollection toolCollection,
            Layer referenceLayer)
        {
            // Only notches and anchors carry a layer. Any other dynamic entity type stops in the
            // debugger and then throws, so adding a new layered type needs a case here.
            switch (dynamicEntity)
            {
                case Notch notch:
                    return notch.WithLayer(
                        GetExistingLayer(notch.Layer, oldToolReferenceMap, toolMap, toolCollection, referenceLayer));
                case Anchor anchor:
                    // Nulls passed to With keep the anchor's other properties, so only the layer
                    // changes.
                    return anchor.With(
                        GetExistingLayer(anchor.Layer, oldToolReferenceMap, toolMap, toolCollection, referenceLayer),
                        null,
                        null,
                        null,
                        null,
                        null,
                        null);
                default:
                    Debugger.Break();
                    throw new ArgumentOutOfRangeException(
                        nameof(dynamicEntity),
                        $"Dynamic entity of type {dynamicEntity.GetType().Name} is not supported.");
            }
        }

        /// <summary>
        ///     Creates a copy of an entity that has layers from the specified tool map as opposed to the low-level model
        ///     layers.
        /// </summary>
        /// <param name="entity">The entity which to duplicate.</param>
        /// <param name="oldToolReferenceMap">
        ///     A map containing the tool references from which a layer was
        ///     created and that are still present in the repository.  This map may not contain all of the layers in the entity.
        /// </param>
        /// <param name="toolMap">The tool map in which to search.</param>
        /// <param name="toolCollection">A map containing the tools referenced by the specified layer.</param>
        /// <param name="referenceLayer">The reference layer of the tool map.</param>
        /// <returns>A copy of the specified entity that has layers from the specified tool map.</returns>
        public static Entity DuplicateEntityWithExistingLayers(
            Entity entity,
            IReadOnlyDictionary<Layer, ToolReference> oldToolReferenceMap,
            ToolMap toolMap,
            ToolCollection toolCollection,
            Layer referenceLayer)
        {
            // The order of the lookup is: exact match, then the original tool, then ID, then name,
            // then the reference layer. So every entity ends up with a non-null tool map layer if
            // referenceLayer is non-null.
            var sublayer = GetExistingLayer(entity.Layer, oldToolReferenceMap, toolMap, toolCollection, referenceLayer);

            // Continuous entities also carry a seam and dynamic entities with their own layers,
            // and each of these is remapped separately.
            if (entity is ContinuousEntity continuousEntity)
            {
                // A fresh Guid is given to every copy, so duplicates never share an identity with
                // their source entity.
                return continuousEntity.With(
                    sublayer,
                    continuousEntity.HasSeam
                        ? continuousEntity.Seam.WithLayer(GetExistingLayer(
                                                              continuousEntity.Seam.Layer,
                                                              oldToolReferenceMap,
                                                              toolMap,
                                                              toolCollection,
                                                              referenceLayer))
                        : Seam.EmptySeam,
                    continuousEntity.DynamicEntities
                                    .Select(e => GetDynamicEntityWithExistingLayer(
                                                e,
                                                oldToolReferenceMap,
                                                toolMap,
                                                toolCollection,
                                                referenceLayer))
                                    .ToList()
                                    .AsReadOnly(),
                    null,
                    null,
                    Guid.NewGuid());
            }

            // Non-continuous entities only remap the primary layer. Their secondary layers are
            // kept as they are, apart from dropping the alignment layer.
            return entity.With(sublayer, GetSecondaryLayersWithoutAlignmentLayer(entity), null, Guid.NewGuid(), null);
        }

        /// <summary>
        ///     Creates a copy of the specified pattern whose entities have layers from the specified tool map as opposed to
        ///     the low-level model layers.
        /// </summary>
        public static Pattern DuplicatePatternWithExistingLayers(
            Pattern pattern,
            IReadOnlyDictionary<Layer, ToolReference> oldToolReferenceMap,
            ToolMap toolMap,
            ToolCollection toolCollection,
            Layer referenceLayer)
        {
            // This is lazy, but it is consumed exactly once by ToEntityCollection.
            IEnumerable<Entity> entities = pattern.Entities.Select(
                e => DuplicateEntityWithExistingLayers(e, oldToolReferenceMap, toolMap, toolCollection, referenceLayer));

            // Only the entity collection changes; the other nulls keep the copied pattern's
            // values. Here the last argument is true, while TryReplaceLayerInPattern passes false.
            return pattern.MakePatternCopy()
                          .With(
                              null,
                              entities.ToEntityCollection(),
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              null,
                              true);
        }

        /// <summary>
        ///     For each of the specified patterns creates a copy whose entities have layers from the specified tool map,
        ///     keyed by the pattern's persistent ID.
        /// </summary>
        public static IReadOnlyDictionary<Guid, Pattern> DuplicatePatternsWithExistingLayers(
            IEnumerable<Pattern> patterns,
            IReadOnlyDictionary<Layer, ToolReference> oldToolReferenceMap,
            ToolMap toolMap,
            ToolCollection toolCollection)
        {
            // The reference layer is read once and shared by every pattern.
            Layer referenceLayer = toolMap.ReferenceLayer;
            // ToDictionary throws if two patterns share a PersistentId.
            return patterns.ToDictionary(
                p => p.PersistentId,
                p => DuplicatePatternWithExistingLayers(p, oldToolReferenceMap, toolMap, toolCollection, referenceLayer));
        }

        /// <summary>
        ///     Attempts to create a layer with a new layer from a dynamic entity with an old layer.  This method returns
        ///     <c>true</c>
        ///     if the dynamic entity contains the old layer and can be updated to contain the new layer.  Otherwise, this method
        ///     return <c>false</c>.
        /// </summary>
        /// <param name="dynamicEntity">The dynamic entity on which to (potentially) replace layers.</param>
        /// <param name="oldLayer">The existing layer to replace.</param>
        /// <param name="newLayer">The new layer by which to replace the old layer.</param>
        /// <param name="newEntity">[Output] The entity with the layer updated.</param>
        /// <returns>
        ///     <c>true</c> if the dynamic entity references the old layer and can thus contain the new layer, otherwise
        ///     <c>false</c>.
        /// </returns>
        private static bool TryGetDynamicEntityWithNewLayer(
            DynamicEntity dynamicEntity,
            Layer oldLayer,
            Layer newLayer,
            out DynamicEntity newEntity)
        {
            // Any other dynamic entity type throws, even when it could not contain oldLayer, so a
            // new type fails loudly here instead of being skipped.
            switch (dynamicEntity)
            {
                case Notch notch:
                    // Layers are compared with ==, which is reference equality unless Layer
                    // overloads the operator.
                    if (notch.Layer == oldLayer)
                    {
                        newEntity = notch.WithLayer(newLayer);
                        return true;
                    }

                    break;
                case Anchor anchor:
                    if (anchor.Layer == oldLayer)
                    {
                        newEntity = anchor.With(newLayer, null, null, null, null, null, null);
                        return true;
                    }

                    break;
                default:
                    Debugger.Break();
                    throw new ArgumentOutOfRangeException(
                        nameof(dynamicEntity),
                        $"Dynamic entity of type {dynamicEntity.GetType().Name} is not supported.");
            }

            newEntity = null;
            return false;
        }

        /// <summary>
        ///     Attempts to create a layer with a new layer from an entity with an old layer.  This method returns <c>true</c>
        ///     if the entity contains the old layer and can be updated to contain the new layer.  Otherwise, this method return
        ///     <c>false</c>.
        /// </summary>
        /// <param name="entity">The entity on which to (potentially) replace layers.</param>
        /// <param name="oldLayer">The existing layer to replace.</param>
        /// <param name="newLayer">The new layer by which to replace the old layer.</param>
        /// <param name="newEntity">[Output] The entity with the layer updated.</param>
        /// <returns>
        /// <c>true</c> if the entity references the old layer and can thus contain the new layer, otherwise
        /// <c>false</c>.
        /// </returns>
        private static bool TryGetEntityWithNewLayer(
            Entity entity,
            Layer oldLayer,
            Layer newLayer,
            out Entity newEntity)
        {
            // One With call is made per entity, even when the primary layer, the seam and several
            // dynamic entities all change at once.
            if (entity is ContinuousEntity continuousEntity)
            {
                bool hasDifferentLayer = false;
                Layer primaryLayer = continuousEntity.Layer;

                if (continuousEntity.Layer == oldLayer)
                {
                    hasDifferentLayer = true;
                    primaryLayer = newLayer;
                }

                Seam seam = continuousEntity.Seam;

                // HasSeam is checked first so an empty seam is never given a layer.
                if (continuousEntity.HasSeam && continuousEntity.Seam.Layer == oldLayer)
                {
                    hasDifferentLayer = true;
                    seam = continuousEntity.Seam.WithLayer(newLayer);
                }

                // The array keeps the index order of the dynamic entities, so replaced and
                // unchanged entries stay in place.
                var dynamicEntities = new DynamicEntity[continuousEntity.DynamicEntities.Count];

                for (int i = 0; i < continuousEntity.DynamicEntities.Count; i++)
                {
                    DynamicEntity origDynamicEntity = continuousEntity.DynamicEntities[i];

                    if (TryGetDynamicEntityWithNewLayer(origDynamicEntity, oldLayer, newLayer, out DynamicEntity newDynamicEntity))
                    {
                        hasDifferentLayer = true;
                        dynamicEntities[i] = newDynamicEntity;
                    }
                    else
                    {
                        dynamicEntities[i] = origDynamicEntity;
                    }
                }

                // When nothing matched, the original entity stays in use, so unchanged entities
                // keep their identity. Unlike the duplicate methods, no new Guid is assigned.
                if (hasDifferentLayer)
                {
                    newEntity = continuousEntity.With(
                        primaryLayer,
                        seam,
                        new ReadOnlyCollection<DynamicEntity>(dynamicEntities),
                        null,
                        null,
                        null);

                    return true;
                }

                newEntity = null;
                return false;
            }

            if (entity.Layer == oldLayer)
            {
                newEntity = entity.With(newLayer, null, null, null, null);
                return true;
            }

            newEntity = null;
            return false;
        }

        /// <summary>
        ///     Attempts to replace all instances of the old layer in the pattern with the new layer.  If there were any instances
        ///     of
        ///     layers replaced, <c>true</c> is returned, otherwise <c>false</c> is returned.
        /// </summary>
        /// <param name="pattern">The pattern on which to (potentially) replace layers.</param>
        /// <param name="oldLayer">The existing layer to replace.</param>
        /// <param name="newLayer">The new layer by which to replace the old layer.</param>
        /// <param name="newPattern">[Output] The pattern with the layer updated.</param>
        /// <returns>
        ///     <c>true</c> if the pattern references the old layer and can thus contain the new layer, otherwise
        ///     <c>false</c>.
        /// </returns>
        public static bool TryReplaceLayerInPattern(Pattern pattern, Layer oldLayer, Layer newLayer, out Pattern newPattern)
        {
            var foundReplacements = false;
            // Unchanged entities are kept by reference. A new pattern is only built if at least
            // one entity changed.
            Entity[] entities = new Entity[pattern.Entities.Count];

            for (var i = 0; i < pattern.Entities.Count; i++)
            {
                Entity origEntity = pattern.Entities[i];

                if (TryGetEntityWithNewLayer(origEntity, oldLayer, newLayer, out Entity newEntity))
                {
                    foundReplacements = true;
                    entities[i] = newEntity;
                }
                else
                {
                    entities[i] = origEntity;
                }
            }

            if (foundReplacements)
            {
                newPattern = pattern.With(
                    null,
                    new EntityCollection(entities),
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    null,
                    false);
                return true;
            }

            // A false result leaves newPattern null, so callers must keep using the original
            // pattern.
            newPattern = null;
            return false;
        }
    }
}
