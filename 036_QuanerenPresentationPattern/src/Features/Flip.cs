/*
 * Mirrors the selected continuous entities horizontally or vertically about the center of their
 * shared bounding box. Subclasses fix the direction, and CanExecute needs the editor idle and at
 * least one continuous entity selected. GetFlippedEntities does the geometry on clones through
 * GetFlipTransform. Both Execute, which replaces the selection and records a FlipReport, and
 * CreatePreviewEntities use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Features
{
    public abstract class Flip : Feature
    {
        // Fields
        private readonly FlipDirection _flipDirection;

        // Constructors
        protected Flip(IEditor editor, FlipDirection flipDirection)
            : base(editor)
        {
            _flipDirection = flipDirection;
        }

        public override event EventHandler CanExecuteChanged;



        // Methods
        private static bool IsSupportedEntityType(Entity entity)
        {
            return entity is ContinuousEntity;
        }

        public override bool CanExecute()
        {
            int entityCount = EntityVisuals.SelectedInteractive.Where(IsSupportedEntityType).Count();
            bool canExecute = IsIdle && entityCount > 0;
            if (canExecute != LastCanExecuteState)
            {
                LastCanExecuteState = canExecute;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            return canExecute;
        }

        /// <summary>
        /// Builds the transform in three steps: move the bounds center to the origin, negate one
        /// axis, move back. With center (10, 5), a horizontal flip takes (12, 5) to (2, 0), then
        /// (-2, 0), then (8, 5), so the mirror line passes through the center and the bounds stay
        /// in place. Any other direction throws ArgumentOutOfRangeException.
        /// </summary>
        public static Transform2d GetFlipTransform(FlipDirection flipDirection, RectangularBounds bounds)
        {
            var transform = new Transform2d();

            transform.Translate(-bounds.Center);

            switch (flipDirection)
            {
                case FlipDirection.Horizontal:
                    transform.Scale(-1, 1);
                    break;

                case FlipDirection.Vertical:
                    transform.Scale(1, -1);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("flipDirection", flipDirection, null);
            }

            transform.Translate(bounds.Center);

            return transform;
        }

        public static IEnumerable<Entity> GetFlippedEntities(IEnumerable<Entity> entities, FlipDirection flipDirection)
        {
            // Transforms the results of Clone rather than the passed entities. Non-continuous
            // entities are dropped here, which lets CreatePreviewEntities pass the unfiltered
            // selection.
            var interactiveEntities = entities.Where(IsSupportedEntityType).Select(v => v.Clone()).Cast<ContinuousEntity>().ToList();
            // This is an iterator, so nothing, including the direction check, runs until the
            // result is enumerated; an empty input yields nothing.
            if (!interactiveEntities.Any())
            {
                yield break;
            }

            // A single bounds over all entities makes the group flip as a whole around one common
            // center instead of each entity flipping in place.
            RectangularBounds bounds = new RectangularBounds(interactiveEntities);
            Transform2d transform = GetFlipTransform(flipDirection, bounds);
            foreach (ContinuousEntity entity in interactiveEntities)
            {
                entity.Transform(transform);
                entity.Reverse();

                yield return entity;
            }
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            var originalEntities = EntityVisuals.SelectedInteractive.Where(IsSupportedEntityType).ToReadOnly();
            var flippedEntities = GetFlippedEntities(originalEntities, _flipDirection).ToReadOnly();
            ReplaceEntities(originalEntities, flippedEntities, new FlipReport(originalEntities, flippedEntities, _flipDirection));

            return null;
        }

        public override IEnumerable<Entity> CreatePreviewEntities()
        {
            return GetFlippedEntities(EntityVisuals.SelectedInteractive, _flipDirection);
        }
    }
}
