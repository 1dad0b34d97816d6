/*
 * Event data naming an entity and, optionally, a notch; each one is null-checked when passed.
 */
using System;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Core.Editors
{
    public class NotchPointSelectionRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// With this constructor Notch stays null, so handlers must check it before use.
        /// </summary>
        public NotchPointSelectionRequestedEventArgs(Entity entity)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }

        public NotchPointSelectionRequestedEventArgs(Entity entity, Notch notch)
        {
            Entity = entity ?? throw new ArgumentNullException(nameof(entity));
            Notch = notch ?? throw new ArgumentNullException(nameof(notch));
        }

        public Entity Entity { get; }
        public Notch Notch { get; }
    }
}
