/*
 * Marks circle entities as fiducials by attaching a FiducialLayer to their secondary layers, with
 * a master variant told apart only by its layer name. Two shared instances, one normal and one
 * master, are created on first access and then reused. The checks test for the FiducialLayer type,
 * or for the master name, rather than for instance identity. SetEntityAsFiducial adds or removes
 * these layers, and the query helpers read them back.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Serialization;

namespace Quaneren.Core 
{
    public class FiducialLayer : Layer {
        static FiducialLayer _fiducialLayer;
        static FiducialLayer _masterFiducialLayer;
        const string FiducialName = "Fiducial";
        const string MasterFiducialName = "MasterFiducial";
        FiducialLayer() : base(FiducialName) { }
        FiducialLayer(bool isMaster) : base(isMaster ? MasterFiducialName : FiducialName) { }

        public static FiducialLayer Layer => _fiducialLayer ?? 
            ( _fiducialLayer = new FiducialLayer() );
        public static FiducialLayer MasterLayer => _masterFiducialLayer ?? 
            ( _masterFiducialLayer = new FiducialLayer(isMaster: true) );
        public bool IsMaster => Name == MasterFiducialName;

        /// <summary>
        /// The anonymous projection carries the out parameter of EntityIsFiducial through the
        /// query. Evaluation is deferred until the result is enumerated, and it yields only circles
        /// that hold a fiducial layer.
        /// </summary>
        public static IEnumerable<CircleEntity> GetFiducialEntities(IEnumerable<Entity> entities) =>
            entities.Select(e => new { IsFiducial = EntityIsFiducial(e, out var circleEntity), 
                                       CircleEntity = circleEntity })
                    .Where(a => a.IsFiducial)
                    .Select(a => a.CircleEntity);

        public static bool EntityCanBeFiducial(Entity entity) => entity is CircleEntity;

        public static bool EntityIsFiducial(Entity entity, out CircleEntity asCircleEntity) {
            if (entity is CircleEntity circle)
            {
                asCircleEntity = circle;
                return HasFiducialLayer(circle);
            }

            asCircleEntity = null;
            return false;
        }

        public static bool IsUnsupportedEntityWithFiducialLayer(Entity entity) =>
            HasFiducialLayer(entity) && !EntityCanBeFiducial(entity);

        public static bool HasFiducialLayer(Entity entity) => 
            entity.SecondaryLayers.Any(l => l is FiducialLayer);

        public static bool EntityIsMasterFiducial(CircleEntity entity) => 
            entity.SecondaryLayers.Any(l => l is FiducialLayer fl && 
                                          (fl.Name == MasterFiducialName));

        /// <summary>
        /// Returns the entity unchanged when it already matches the request; otherwise it returns
        /// the result of With on a new layer list. Passing value false strips every fiducial layer,
        /// master or not. A non-circle entity is never seen as fiducial here, so it still gets a
        /// layer added, and IsUnsupportedEntityWithFiducialLayer reports that combination.
        /// </summary>
        public static Entity SetEntityAsFiducial(Entity entity, bool value, bool isMaster = false)
        {
            List<Layer> RemoveFiducialLayers(IReadOnlyCollection<Layer> existingLayers) =>
                existingLayers.Where(l => !(l is FiducialLayer))
                              .ToList();

            if (!value)
            {
                if (HasFiducialLayer(entity))
                    return entity.With(secondaryLayers: RemoveFiducialLayers(entity.SecondaryLayers)
                                                       .AsReadOnly());

                return entity; // No fiducial layer present, so returning same entity
            }

            // Adding fiducial layer

            // If entity is already master and should become master, there is nothing to do
            var isFiducial = EntityIsFiducial(entity, out var fidEntity);
            var alreadyMaster = isFiducial && EntityIsMasterFiducial(fidEntity);
            if (isFiducial && isMaster && alreadyMaster)
                return entity;  // No need to change anything

            // If entity is not master and should not become master, there is nothing to do
            if (isFiducial && !isMaster && !alreadyMaster)
                return entity;  // No need to change anything

            // Fidicial layer addition
            var retList = RemoveFiducialLayers(entity.SecondaryLayers);
            // Any old fiducial layer is removed first, so at most one remains. For example, a
            // normal fiducial asked to become master has its Fiducial layer swapped for
            // MasterFiducial.
            retList.Add(isMaster ? MasterLayer : Layer);

            return entity.With(secondaryLayers: retList.AsReadOnly());
        }
    }
}
