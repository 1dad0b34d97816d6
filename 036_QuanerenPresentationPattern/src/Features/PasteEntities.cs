/*
 * Pastes entities from either the pseudo-clipboard filled by a cut or the system clipboard written
 * by a copy. In both cases the copies are shifted so their bounding-box center lands on the
 * pointer. Pending cut content takes priority. Within the same pattern, the originals are replaced
 * by translated copies, which moves them. Content from another pattern is first removed from its
 * source pattern and then added as new entities. The clipboard path deserializes a
 * ClipboardEntityContainer, clears the selection and adds translated copies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;

namespace Quaneren.Presentation.Pattern.Features
{
    public class PasteEntities : Feature
    {
        public PasteEntities(IEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// With the pointer at canvas (100, 50) and the bounds centered at (40, 20), the delta is
        /// (60, 30). While a context menu is open, the release point is used instead of the tracked
        /// point.
        /// </summary>
        private Point2d GetDeltaFromTrackedPoint(IEnumerable<Entity> entities)
        {
            var trackedPoint = IsContextMenuOpen ? InputEventManager.ReleasePoint : InputEventManager.TrackedPoint;
            var canvasPoint = Canvas.Viewer.GetCanvasPoint(trackedPoint.ToVector2()).ToPoint2d();
            var bounds = new RectangularBounds(entities);
            return canvasPoint - bounds.Center;
        }

        /// <summary>
        /// Removes entities from the pattern when their PersistentId matches any given one. A
        /// missing pattern, or no match (the count is unchanged), returns without recording a
        /// report.
        /// </summary>
        private void CutEntitiesFromPattern(Guid patternId, IList<Entity> entities)
        {
            // Check to see if any of the entities are part of another pattern
            var pattern = EditingSource.GetPattern(patternId);
            if (pattern == null)
            {
                return;
            }

            var updatedEntities = new EntityCollection(pattern.Entities.Where(e => !entities.Any(e2 => e2.PersistentId == e.PersistentId)));
            if (updatedEntities.Count == pattern.Entities.Count)
            {
                return;
            }

            var updatedPattern = pattern.With(entities: updatedEntities);
            var report = new CutEntitiesFromPatternReport(pattern, entities, updatedPattern);
            EditingSource.ReplacePattern(patternId, updatedPattern, report);
        }

        private void PasteFromPseudoClipboard()
        {
            var entities = PseudoClipboardEntities.ToList();
            // The cut came from another pattern, so that pattern loses the entities before they
            // are added here.
            if (PseudoClipboardPatternId != EditingSource.EditablePattern.PersistentId)
            {
                CutEntitiesFromPattern(PseudoClipboardPatternId, entities);
            }

            var delta = GetDeltaFromTrackedPoint(entities);
            // The report records the original entities and the delta, not the copies.
            var readOnlyCopiedEntities = MakeCopies(entities, EditingSource.ToolReferenceMap, delta).ToReadOnly();
            var readOnlyEntities = entities.ToReadOnly();

            var report = new PasteEntitiesReport(readOnlyEntities, delta);

            if (PseudoClipboardPatternId != EditingSource.EditablePattern.PersistentId)
            {
                //paste between patterns
                AddEntities(readOnlyCopiedEntities, report, true);
            }
            else
            {
                // paste into the same pattern, use ReplaceEntities which just does an entitydelta
                ReplaceEntities(readOnlyEntities, readOnlyCopiedEntities, report, true);
            }

            // The originals also go to the system clipboard, so later pastes still work through
            // the clipboard path after the pseudo-clipboard is cleared.
            CopyEntities.CopyToClipboard(entities, EditingSource.ToolReferenceMap);

            // If we have successfully pasted, the pseudo-clipboard should be cleared
            ClearEntitiesFromPseudoClipboard(false);
        }

        /// <summary>
        /// Duplicates each entity, mapping its tools through the given reference map onto this
        /// editing source's tools and reference layer. It then translates the whole collection by
        /// delta in one transform.
        /// </summary>
        private EntityCollection MakeCopies(IEnumerable<Entity> entities, ReadOnlyDictionary<Layer, ToolReference> toolReferenceMap, Point2d delta)
        {
            var referenceLayer = EditingSource.ReferenceLayer;

            var entityCollection = new EntityCollection(entities.Select(e => LayerUtilities.DuplicateEntityWithExistingLayers(e, toolReferenceMap, EditingSource.ToolMap, EditingSource.ToolCollection, referenceLayer)));
            var transform = new Transform2d();
            transform.Translate(delta);
            entityCollection.Transform(transform);
            return entityCollection;
        }

        public override object Execute()
        {
            if (!CanExecute())
            {
                return null;
            }

            if (PseudoClipboardEntities.Any())
            {
                PasteFromPseudoClipboard();
                return null;
            }

            // Only the clipboard path clears the selection.
            DeselectAllEntities();

            var container = ClipboardEx.GetContainerFromClipboard<ClipboardEntityContainer>(CopyEntities.ClipboardFormat);
            // A null container means nothing readable was found under the copy format, so nothing
            // is pasted.
            if (container == null)
            {
                return null;
            }

            var delta = GetDeltaFromTrackedPoint(container.Entities);

            var readOnlyCopiedEntities = MakeCopies(container.Entities, container.ToolReferenceMap, delta).ToReadOnly();
            var report = new PasteEntitiesReport(readOnlyCopiedEntities);

            AddEntities(readOnlyCopiedEntities, report);

            return null;
        }

        public override bool CanExecute()
        {
            // This returns false without updating LastCanExecuteState or raising
            // CanExecuteChanged.
            if (UndoRedoManager.HasExecutionSource(Editor))
            {
                return false;
            }

            var result = IsIdle && (PseudoClipboardEntities.Any() || ClipboardEx.ContainsData(CopyEntities.ClipboardFormat));
            if (result != LastCanExecuteState)
            {
                LastCanExecuteState = result;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        public override event EventHandler CanExecuteChanged;
    }
}
