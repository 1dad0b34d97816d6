/*
 * Reverses the direction of selected continuous entities, skipping any that sit on a closed box
 * perimeter. IsReversible is the shared filter for CanExecute, Execute and ReverseManyEntities,
 * and ReverseEntity produces a reversed clone. Each path hands originals and clones, paired by
 * index, to a replacement with a ReverseEntitiesReport. ReverseManyEntities is a static entry
 * point that works from a given list instead of the selection.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Presentation.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public class ReverseEntities : Feature
    {
        public ReverseEntities(IEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Returns false for non-continuous entities or when no editable pattern is open. Otherwise
        /// only one case is refused: perimeter type Box, a closed perimeter, and the entity being
        /// part of it. An entity on an open box perimeter, or any entity of a non-box pattern, is
        /// reversible.
        /// </summary>
        public static bool IsReversible(IEditor editor, Entity entity)
        {
            if (!(entity is ContinuousEntity continuousEntity) || editor.EditingSource.EditablePattern == null)
            {
                return false;
            }
            return editor.EditingSource.EditablePattern.PerimeterType != PerimeterType.Box || !editor.EntityGroupResult.PerimeterIsClosed ||
                   !editor.EntityGroupResult.Perimeter.Contains(continuousEntity);
        }

        public override bool CanExecute()
        {
            int entityCount = EntityVisuals.SelectedInteractive.Count(e => IsReversible(Editor, e));
            bool canExecute = IsIdle && entityCount > 0;
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return canExecute;
        }

        /// <summary>
        /// Throws InvalidOperationException for non-continuous input. The reversal is applied to
        /// the clone, not to the passed entity.
        /// </summary>
        public static Entity ReverseEntity(Entity entity)
        {
            var continuousEntity = entity as ContinuousEntity;
            if (!(entity is ContinuousEntity))
            {
                throw new InvalidOperationException("Entity must be continuous to be reversed.");
            }
            Entity reversedEntity = continuousEntity.Clone();
            reversedEntity.ReverseEntity();
            return reversedEntity;
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            // Get the relevant entities
            IReadOnlyCollection<Entity> originalEntities = EntityVisuals.SelectedInteractive
                .Where(e => IsReversible(Editor, e)).ToList().AsReadOnly();
            IReadOnlyCollection<Entity> changedEntities = originalEntities.Select(ReverseEntity).ToList().AsReadOnly();
            if (changedEntities.Count == 0)
            {
                return null;
            }

            ReplaceEntities(originalEntities, changedEntities, new ReverseEntitiesReport(originalEntities, changedEntities));
            return null;
        }

        public override event EventHandler CanExecuteChanged;

        public static void ReverseManyEntities(IEditor editor, List<ContinuousEntity> entities)
        {
            // Get the relevant entities
            var allEntities = editor.EntityVisuals.Interactive.Where(e => entities.Contains(e) && IsReversible(editor, e));
            Dictionary<Entity, Entity> changedEntities =
            allEntities.ToDictionary(e => e, ReverseEntity);
            if (changedEntities.Count == 0)
            {
                return;
            }
            // Dictionary Keys and Values enumerate in matching order, so these two lists stay
            // paired, original to reversed.
            var originalEntities = changedEntities.Keys.ToList().AsReadOnly();
            var reversedEntities = changedEntities.Values.ToList().AsReadOnly();
            var report = new ReverseEntitiesReport(originalEntities, reversedEntities);
            editor.ReplaceEntities(originalEntities, reversedEntities, report);
        }
    }
}
