/*
 * Sets the seam width to zero on selected continuous entities that have a seam, as one undoable
 * replacement. It reads GetRealOrVirtualSelectedInteractive rather than SelectedInteractive, and
 * CanExecute and Execute apply the same HasSeam filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Pattern.Features
{
    public class RemoveSeamFromEntities : Feature
    {
        public RemoveSeamFromEntities(IEditor editor)
            : base(editor)
        {
        }

        public override bool CanExecute()
        {
            bool canExecute = IsIdle && EntityVisuals.GetRealOrVirtualSelectedInteractive().Any(e => e is ContinuousEntity continuousEntity && continuousEntity.HasSeam);
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return canExecute;
        }

        public override event EventHandler CanExecuteChanged;

        /// <summary>
        /// Casts without checking, so a non-continuous entity throws InvalidCastException; Execute
        /// passes only entities that passed the HasSeam filter. The seam itself is kept, but With
        /// gives it width 0.
        /// </summary>
        public static Entity RemoveSeamFromEntity(Entity entity)
        {
            var continuousEntity = (ContinuousEntity)entity;
            return continuousEntity.With(seam: continuousEntity.Seam.WithWidth(0));
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            // Get the relevant entities
            IReadOnlyCollection<Entity> originalEntities = EntityVisuals.GetRealOrVirtualSelectedInteractive().Where(e => e is ContinuousEntity continuousEntity && continuousEntity.HasSeam).ToList().AsReadOnly();
            // Both lists are materialized before ReplaceEntities, so originals and results stay
            // paired by index.
            IReadOnlyCollection<Entity> changedEntities = originalEntities.Select(RemoveSeamFromEntity).ToList().AsReadOnly();
            if (changedEntities.Count == 0)
            {
                return null;
            }

            ReplaceEntities(originalEntities, changedEntities, new RemoveSeamsFromEntityReport(originalEntities, changedEntities));
            return null;
        }
    }
}
