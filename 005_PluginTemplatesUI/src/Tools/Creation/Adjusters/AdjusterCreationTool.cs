/*
 * Base class for tools that attach an adjuster to a single pattern entity picked with the mouse. A
 * SingleEntitySelector highlights the entity under the cursor only when the subclass's
 * IsEntityValid accepts it against the pattern's current adjusters. The base mouse-down records
 * that entity's persistent id in EntityId, fills in a measured value when the user has typed none,
 * and calls Accept. CanAccept looks only at EntityId, so a subclass that needs a second pick, like
 * the tangent tool, overrides HandleMouseDown and sets EntityId before it calls Accept.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters
{
    internal abstract class AdjusterCreationTool : ControlCreationTool
    {
        private Guid _entityId;

        protected AdjusterCreationTool(IEditor editor) : base(editor)
        {
            // The validation lambda reads SelectedPattern.Pattern.Controls.Adjusters each time it
            // runs, so adjusters added after construction are taken into account; the second
            // predicate returns true for every entity.
            SingleEntitySelector = new SingleEntitySelector(editor, (e, s) => IsEntityValid(e, SelectedPattern.Pattern.Controls.Adjusters), e => true);
            SingleEntitySelector.ToggleVisualStates(State, true);
        }

        protected SingleEntitySelector SingleEntitySelector { get; }
        public abstract AdjusterProperties Properties { get; }

        protected override ControlProperties ControlProperties
        {
            get { return Properties; }
        }

        protected sealed override ToolState State
        {
            get { return base.State; }
            set
            {
                base.State = value;
            }
        }

        protected EntityVisual ActiveEntity
        {
            get { return SingleEntitySelector.ActiveEntity; }
        }

        protected Guid EntityId
        {
            get { return _entityId; }
            set
            {
                Set(() => EntityId, ref _entityId, value);
                // CanAccept depends on EntityId, so tools that can be created without a selection
                // refresh AcceptCommand's can-execute state whenever the id changes.
                if (CanBeCreatedWithoutSelection) AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        protected override Cursor InitialStateCursor { get { return null; } }

        protected override void HandleMouseMove(ProfileData data)
        {
            // The tracked input point is mapped to canvas coordinates before hit testing, and the
            // hand cursor shows only when TryActivateVisual reports that a valid entity was
            // activated.
            var point = GetCanvasPoint(Editor.InputEventManager.TrackedPoint.ToVector2());
            SetViewCursor(SingleEntitySelector.TryActivateVisual(point.ToVector2(), State) ? Cursors.Hand : null);
        }

        protected override void HandleMouseDown(ProfileData data)
        {
            // A click with no valid entity under the cursor does nothing.
            if (ActiveEntity == null) return;

            EntityId = ActiveEntity.Entity.PersistentId;
            // A value the user already typed is kept; only an empty Value is replaced with
            // GetControlValue, which runs after EntityId is set, so subclasses may read EntityId
            // there.
            if (string.IsNullOrEmpty(Properties.Value)) Properties.NativeValue = GetControlValue();
            Accept();
        }

        protected override void ChangeStateVisuals(ToolState newState)
        {
        }

        /// <summary>
        /// True when the two entities share a template point and the neighbour has a start or end
        /// point that does not touch entity. Example: line L ends at arc A's start P and starts at
        /// Q; P maps to both, and Q is L's start but not on A, so L is a valid neighbour; an entity
        /// whose both ends lie on A is not.
        /// </summary>
        protected bool IsValidNeighbor(Entity entity, Entity neighbor)
        {
            if (entity == neighbor) return false;

            return SelectedPattern.Pattern.TemplatePoints.Exists(p => p.EntityMaps.Exists(m => m.EntityId == neighbor.PersistentId) &&
                                                                      p.EntityMaps.Exists(m => m.EntityId == entity.PersistentId)) &&
                   SelectedPattern.Pattern.TemplatePoints.Exists(p => (p.EntityMaps.Exists(m => (m.Relationship == EntityPointRelationship.EndPoint ||
                                                                                              m.Relationship == EntityPointRelationship.StartPoint) &&
                                                                                              m.EntityId == neighbor.PersistentId)) &&
                                                                    !p.EntityMaps.Exists(m => m.EntityId == entity.PersistentId));
        }


        protected override void RequestFocus(object state)
        {
            Properties?.Focus(state);
        }

        protected override bool CanAccept()
        {
            // Guid.Empty means nothing has been picked yet.
            return EntityId != Guid.Empty;
        }

        public override void Cleanup()
        {
            // The selector is cleaned up before the base class.
            SingleEntitySelector.Cleanup();
            base.Cleanup();
        }

        protected abstract bool IsEntityValid(Entity entity, List<Adjuster> existingAdjusters);
    }
}
