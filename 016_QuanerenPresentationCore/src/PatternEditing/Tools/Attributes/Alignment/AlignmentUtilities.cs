/*
 * Builds entities whose secondary layers have their alignment layers replaced or removed, and
 * returns the copy made by Entity.With. Each operation has two overloads: one takes an entity
 * directly, the other takes an object state that must be a LayerHostSource. Clear, SetPrimary and
 * SetSecondary pass the state overloads to PatternManager.Replace together with such a source.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.PatternEditing.DataSources;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Attributes.Alignment
{
    public static class AlignmentUtilities
    {
        #region Class Methods

        public static Entity AddAlignmentLayer(object state)
        {
            // Any other state type makes this cast throw InvalidCastException; the source supplies
            // both the entity to rebuild and the layer to append.
            LayerHostSource source = (LayerHostSource)state;

            Entity entity = source.Visual.Entity;
            List<Layer> layers = entity.SecondaryLayers.Where(AlignmentLayer.IsNotAlignmentLayer).ToList();
            layers.Add(source.Layer);
            
            return entity.With(secondaryLayers : layers.AsReadOnly());
        }

        public static Entity AddAlignmentLayer(Entity entity, AlignmentLayer layer)
        {
            var layers = entity.SecondaryLayers.Where(AlignmentLayer.IsNotAlignmentLayer).ToList();
            layers.Add(layer);

            return entity.With(secondaryLayers : layers.AsReadOnly());
        }

        public static Entity ClearAlignmentLayer(object state)
        {
            // Only the visual's entity is read and the source's layer is ignored, so callers may
            // pass null for it.
            Entity entity = ((LayerHostSource)state).Visual.Entity;
            List<Layer> layers = entity.SecondaryLayers.Where(l => !AlignmentLayer.IsAlignmentLayer(l)).ToList();

            return entity.With(secondaryLayers : layers.AsReadOnly());
        }

        public static Entity ClearAlignmentLayer(Entity entity)
        {
            var layers = entity.SecondaryLayers.Where(l => !AlignmentLayer.IsAlignmentLayer(l)).ToList();

            return entity.With(secondaryLayers : layers.AsReadOnly());
        }

        #endregion
    }
}
