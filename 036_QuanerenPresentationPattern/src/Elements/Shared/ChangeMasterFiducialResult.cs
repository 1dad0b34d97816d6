/*
 * Holds an entity as it was before and after a master fiducial change; both references are stored
 * as given, unchecked, and cannot be reassigned.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using Quaneren.Core;
    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;

    using GalaSoft.MvvmLight.Messaging;


    internal class ChangeMasterFiducialResult
    {
        public ChangeMasterFiducialResult(Entity oldEntity, Entity newEntity)
        {
            OldEntity = oldEntity;
            NewEntity = newEntity;
        }

        public Entity OldEntity { get; }

        public Entity NewEntity { get; }
    }
}
