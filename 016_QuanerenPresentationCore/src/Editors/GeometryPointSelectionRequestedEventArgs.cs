/*
 * Event data naming an entity, which may not be null, and an integer index that is stored as given
 * without range checks.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.Editors
{
    public class GeometryPointSelectionRequestedEventArgs : EventArgs
    {
        public GeometryPointSelectionRequestedEventArgs(Entity entity, int index)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            Index = index;
        }

        public Entity Entity { get; }
        public int Index { get; }
    }
}
