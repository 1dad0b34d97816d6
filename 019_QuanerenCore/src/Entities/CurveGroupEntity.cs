/*
 * Abstract base for entities built from a curve group. It passes layer, seam, dynamic entities,
 * extension styles, order, persistent id, part template id and the perimeter-exclusion flag
 * straight through to CurveEntity. Subclasses supply two operations: swapping in a new curve
 * group, and attempting a repair into a single continuous entity.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
    [Serializable, DataContract(Namespace = "http://quaneren.com/xml/entities"), Obfuscation(Exclude=true)]
    public abstract class CurveGroupEntity : CurveEntity, IRepairableEntity
    {
        protected CurveGroupEntity(
            Layer layer,
            ReadOnlyCollection<Layer> secondaryLayers,
            Seam seam,
            ReadOnlyCollection<DynamicEntity> dynamicEntities,
            ExtensionStyleContainer extensionStyles,
            int order = -1,  
            Guid? persistentId = null,
            string partTemplateId = null,
            bool excludeFromPerimeter = false) : base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
        {
        }

        /// <summary>
        /// Copy constructor that forwards each base value from the given entity. The seam is read
        /// through the protected _seam field. The entity argument must not be null, because its
        /// members are read before the base constructor runs.
        /// </summary>
        protected CurveGroupEntity(CurveGroupEntity entity)
            : base(
                entity.Layer,
                entity.SecondaryLayers,
                entity._seam,
                entity.DynamicEntities,
                entity.ExtensionStyles,
                entity.Order,
                entity.PersistentId,
                entity.PartTemplateId,
                entity.ExcludeFromPerimeter)
        {
        }

        public abstract CurveGroupEntity WithCurves(CurveGroup2d curve);

        public abstract bool TryRepairEntity(out ContinuousEntity repairedEntity);
    }
}
