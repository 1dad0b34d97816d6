/*
 * Moves a pattern's entities from the layers of one tool reference map to the matching layers of
 * another, where two layers match when their tool references share ProcessType and Index.
 * ReplaceLayers looks up each entity's old tool reference, then uses GetLayerFromToolReference to
 * find the layer with the same pair in the new map. It rebuilds only entities whose layer actually
 * changes, and notches inside continuous entities are remapped the same way.
 * UpdateNewToolReferenceMap copies over old entries whose pair the new map lacks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Plotting;

namespace Workflow.Utilities
{
    public static class PatternUtilities
    {
        public static Pattern ReplaceLayers(Pattern pattern, ToolReferenceMap oldToolReferenceMap, ToolReferenceMap newToolReferenceMap)
        {
            var entities = new List<Entity>();

            foreach (var entity in pattern.Entities)
            {
                switch (entity)
                {
                    case ContinuousEntity continuousEntity:
                        // A null layer here means "keep the current layer": it is null when the
                        // new map has no matching tool, and it is reset to null when the match is
                        // the same layer.
                        var layer = GetLayerFromToolReference(newToolReferenceMap, oldToolReferenceMap[continuousEntity.Layer]);
                        if (layer != null && layer == continuousEntity.Layer)
                            layer = null;

                        Seam seam = null;
                        if (continuousEntity.HasSeam)
                        {
                            var seamLayer = GetLayerFromToolReference(newToolReferenceMap, oldToolReferenceMap[continuousEntity.Seam.Layer]);
                            if (seamLayer != null && seamLayer != continuousEntity.Seam.Layer)
                                seam = continuousEntity.Seam.WithLayer(seamLayer);
                        }

                        ReadOnlyCollection<DynamicEntity> dynamicEntities = null;
                        // Whenever dynamic entities exist, a new list is built, so such an entity
                        // is rebuilt through With even if no notch changed.
                        if (continuousEntity.DynamicEntities.Count > 0)
                            dynamicEntities = continuousEntity.DynamicEntities.Select(e => ReplaceLayerInDynamicEntity(e, oldToolReferenceMap, newToolReferenceMap)).ToList().AsReadOnly();

                        entities.Add((layer == null && seam == null && dynamicEntities == null) ? 
                            continuousEntity : 
                            continuousEntity.With(layer, seam, dynamicEntities));
                        break;
                    case DiscreteEntity discreteEntity:
                        var discreteEntityLayer = GetLayerFromToolReference(newToolReferenceMap, oldToolReferenceMap[discreteEntity.Layer]);

                        entities.Add(discreteEntityLayer != null && discreteEntityLayer != discreteEntity.Layer ? discreteEntity.With(discreteEntityLayer) : discreteEntity);
                        break;
                    default:
                        entities.Add(entity);
                        break;
                }
            }

            return pattern.With(entities: new EntityCollection(entities));
        }

        public static void UpdateNewToolReferenceMap(ToolReferenceMap oldToolReferenceMap, ToolReferenceMap newToolReferenceMap)
        {
            foreach (var item in oldToolReferenceMap)
            {
                // An old entry is added only when no entry in the new map has the same ProcessType
                // and Index. For example, old layer C mapped to (Draw, 2) is added under key C
                // when the new map holds only (Cut, 1).
                if (newToolReferenceMap.FirstOrDefault(t => t.Value.ProcessType == item.Value.ProcessType && t.Value.Index == item.Value.Index).Key == null)
                    newToolReferenceMap.Add(item.Key, item.Value);
            }
        }

        private static Layer GetLayerFromToolReference(ToolReferenceMap toolReferenceMap, ToolReference toolReference)
        {
            // With no match, FirstOrDefault returns the default pair, whose Key is null; with
            // several matches, the first in enumeration order wins.
            return toolReferenceMap.FirstOrDefault(t => t.Value.ProcessType == toolReference.ProcessType && t.Value.Index == toolReference.Index).Key;
        }

        private static DynamicEntity ReplaceLayerInDynamicEntity(DynamicEntity entity, ToolReferenceMap oldToolReferenceMap, ToolReferenceMap newToolReferenceMap)
        {
            // Only notches are remapped; any other dynamic entity is returned unchanged.
            if (!(entity is Notch notch))
                return entity;

            var newNotchLayer = GetLayerFromToolReference(newToolReferenceMap, oldToolReferenceMap[notch.Layer]);

            if (newNotchLayer != null && newNotchLayer != notch.Layer)
                notch = notch.WithLayer(newNotchLayer);

            return notch;
        }
    }
}
