/*
 * Snap mode tied to one required interactive point and a collection of entities to exclude, using
 * the hide-outside-show-distance flag and Ctrl by default.
 */
using System;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Pattern.Snapping
{
    public class InteractivePointWithEntityMode : SnapControllerMode
    {
        public InteractivePointWithEntityMode(IInteractivePoint interactivePoint, ReadOnlyCollection<Entity> excludedEntities, ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
            : base(SnapControllerFlags.HideInteractivePointsOutsideShowDistance, allowedModifierKeys)
        {
            InteractivePoint = interactivePoint ?? throw new ArgumentNullException(nameof(interactivePoint));
            // Stored as given, with no copy and no null check, so ExcludedEntities may be null and
            // reflects later changes to the caller's underlying list.
            ExcludedEntities = excludedEntities;
        }

        public IInteractivePoint InteractivePoint { get; }

        public ReadOnlyCollection<Entity> ExcludedEntities { get; }
    }
}
