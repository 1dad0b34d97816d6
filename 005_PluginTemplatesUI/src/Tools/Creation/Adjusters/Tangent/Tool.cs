/*
 * Two-click tool that creates a tangent adjuster between an arc and a neighbouring entity. In
 * state None, the inherited selector offers arcs that can take the adjuster. The first click
 * stores the arc in EntityId, moves to Initial, updates the prompt and refreshes the selector. In
 * Initial, IsEntityValid switches to judging neighbours of that arc, and the second click stores
 * the neighbour and accepts. When the state returns to None, ChangeStateVisuals restores the first
 * prompt and resets the selector.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Tangent;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.Tangent
{
    internal sealed class Tool : AdjusterCreationTool
    {
        /// <summary>
        /// Persistent id of the second pick; Guid.Empty until the second click.
        /// </summary>
        private Guid _neighboringEntity;

        public Tool(IEditor editor) : base(editor)
        {
            Properties = new TangentAdjusterProperties(editor, null, ControlType);
            SetStatusText(Resources.SelectTangentStatus);
        }


        public override AdjusterProperties Properties { get; }
        public override bool CanBeCreatedWithoutSelection { get { return false; } }
        public override Type ElementType { get { return typeof(TangentAdjuster); } }
        protected override ControlPositionerType ControlType { get { return ControlPositionerType.Tangent; } }

        public override global::Templates.Engine.Controls.Control GetControl()
        {
            return new TangentAdjuster(EntityId, _neighboringEntity, "");
        }

        /// <summary>
        /// This HandleMouseDown never fills Properties.NativeValue, so the constant 0 is not used
        /// by the tool's own clicks.
        /// </summary>
        protected override double GetControlValue() => 0;

        public override string Name { get { return Resources.SetTangent; } }

        protected override void HandleMouseDown(ProfileData data)
        {
            if (ActiveEntity == null) return;

            // Clicks in any other state are ignored.
            switch (State)
            {
                case ToolState.None:
                    EntityId = ActiveEntity.Entity.PersistentId;
                    // IsEntityValid branches on State, so setting Initial here switches validation
                    // to neighbour rules before the selector is refreshed with the new state.
                    State = ToolState.Initial;
                    SetStatusText(Resources.SelectTangentNeighborStatus);
                    SingleEntitySelector.ToggleVisualStates(State, true);
                    break;
                case ToolState.Initial:
                    _neighboringEntity = ActiveEntity.Entity.PersistentId;
                    Accept();
                    break;
            }
        }

        protected override void ChangeStateVisuals(ToolState newState)
        {
            // Only a return to None resets the prompt and the selector visuals.
            if (newState != ToolState.None) return;

            SetStatusText(Resources.SelectTangentStatus);
            SingleEntitySelector.ToggleVisualStates(newState, false);
        }

        protected override bool IsEntityValid(Entity entity, List<Adjuster> existingAdjusters)
        {
            if (!SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entity.PersistentId)) return false;

            switch (State)
            {
                case ToolState.None:
                    var asArc = entity as ArcEntity;
                    // Only arcs can be the first pick.
                    if (asArc == null) return false;
                    if (SelectedPattern.Pattern.Groups.GroupContainsEntity(entity.PersistentId)) return false;
                    // Tool and measured-length adjusters do not block an arc. Any other adjuster
                    // already on the arc does.
                    if (existingAdjusters.Exists(a => a.ControlType != ControlPositionerType.Tool &&
                                                      a.ControlType != ControlPositionerType.Measure &&
                                                      a.ElementId == entity.PersistentId)) return false;

                    // The arc needs template points at both its start and end. It is offered only
                    // if some entity sharing one of those points passes IsValidNeighbor, so the
                    // second step always has a candidate; the arc itself maps to both points but
                    // IsValidNeighbor rejects it.
                    var start = SelectedPattern.Pattern.TemplatePoints.Find(p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.StartPoint));
                    var end = SelectedPattern.Pattern.TemplatePoints.Find(p => p.EntityMaps.HasMapToEntityAt(entity.PersistentId, EntityPointRelationship.EndPoint));

                    if (start == null || end == null) return false;
                    return SelectedPattern.Pattern.Entities
                        .Where(e => start.EntityMaps.Exists(m => m.EntityId == e.PersistentId) ||
                                    end.EntityMaps.Exists(m => m.EntityId == e.PersistentId))
                        .Any(e => IsValidNeighbor(asArc, e));
                case ToolState.Initial:
                    // EntityId holds the arc from the first click; First throws if it no longer
                    // exists in the pattern.
                    var neighbor = SelectedPattern.Pattern.Entities.First(e => e.PersistentId == EntityId);
                    // Every candidate is rejected unless the first pick is a ContinuousEntity.
                    if (!(neighbor is ContinuousEntity)) return false;

                    return IsValidNeighbor(neighbor, entity);
            }

            // Any other state offers nothing.
            return false;
        }
    }
}
