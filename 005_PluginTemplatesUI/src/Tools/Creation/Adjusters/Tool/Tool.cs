/*
 * Creates a tool adjuster attached to a pattern entity or to a point inside a group. Hover checks
 * the group-point selector, then the entity selector, and sets a cross, hand or default cursor to
 * match. A click copies the id of whichever is active into EntityId in that same order, then calls
 * Accept once a variable name is present. GetControl builds the adjuster from EntityId and the
 * variable name, and Cleanup releases the point selector before the base cleanup.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.Tool
{
    /// <summary>
    /// Creation tool for a tool adjuster, which can sit on a pattern entity or on a point that
    /// belongs to a group. A highlighted point takes precedence over an active entity, as on hover.
    /// </summary>
    internal sealed class Tool : AdjusterCreationTool
    {
        private readonly ToolAdjusterProperties _properties;
        private object _view;

        public Tool(IEditor editor)
            : base(editor)
        {
            _properties = new ToolAdjusterProperties(editor, null, ControlType);
            SetStatusText(Resources.ToolAdjusterSelectEntityStatus);
            // The point selector only activates for points that pass IsValidGroupPoint, which is
            // checked against the currently selected pattern.
            TemplatePointSelector = new TemplatePointSelector(editor, IsValidGroupPoint);
            TemplatePointSelector.ToggleVisualStates(State, true);
        }

        private TemplatePointSelector TemplatePointSelector { get; }

        public override AdjusterProperties Properties => _properties;
        public override bool CanBeCreatedWithoutSelection => false;

        public override Type ElementType => typeof(ToolAdjuster);

        protected override ControlPositionerType ControlType => ControlPositionerType.Tool;

        public override object View
        {
            get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
        }

        public override Control GetControl()
        {
            return new ToolAdjuster(EntityId, Properties.VariableName);
        }

        /// <summary>
        /// No value is measured, because the ToolAdjuster built in GetControl takes only an id and
        /// a variable name.
        /// </summary>
        protected override double GetControlValue()
        {
            return 0;
        }

        public override string Name => Resources.CreateToolAdjuster;

        protected override bool IsEntityValid(Entity entity, List<Adjuster> existingAdjusters)
        {
            //entity must be part of the currently selected pattern.
            if (!SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entity.PersistentId))
            {
                return false;
            }

            // A null group means the entity is ungrouped, and only the direct check below applies.
            // Otherwise a group adjuster sits on the group's InsertionPointId. For example, if the
            // entity's group has insertion point P and a tool adjuster already targets P, the
            // entity is rejected.
            var entityGroup = SelectedPattern.Pattern.Groups.GetGroup(entity);

            //entity cannot be positioned under an existing group adjuster
            if (entityGroup != null && existingAdjusters.Any(a =>
                    a.ControlType == ControlPositionerType.Tool &&
                    a.ElementId == entityGroup.InsertionPointId))
            {
                return false;
            }

            //entity cannot be 'positioned under' an existing adjuster.
            return !existingAdjusters.Any(a =>
                a.ControlType == ControlPositionerType.Tool &&
                a.ElementId == entity.PersistentId);
        }

        /// <summary>
        /// A point qualifies when a group contains it and no tool adjuster already targets its id.
        /// </summary>
        private bool IsValidGroupPoint(TemplatePoint point, ToolState currentState)
        {
            if (!SelectedPattern.Pattern.Groups.GroupContainsPoint(point.Id))
            {
                return false;
            }

            if (SelectedPattern.Pattern.Controls.Adjusters.Any(a =>
                    a.ControlType == ControlPositionerType.Tool &&
                    a.ElementId == point.Id))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles hover fully without calling the base. The point selector gets the raw tracked
        /// point, while the entity selector gets it converted to canvas coordinates. A null cursor
        /// is set when neither selector hits.
        /// </summary>
        protected override void HandleMouseMove(ProfileData data)
        {
            var trackedPoint = Editor.InputEventManager.TrackedPoint.ToVector2();

            if (TemplatePointSelector.TryActivateVisual(trackedPoint, State))
            {
                SetViewCursor(Cursors.Cross);
            }
            else if (SingleEntitySelector.TryActivateVisual(Canvas.Viewer.GetCanvasPoint(trackedPoint), State))
            {
                SetViewCursor(Cursors.Hand);
            }
            else
            {
                SetViewCursor(null);
            }
        }

        protected override void HandleMouseDown(ProfileData data)
        {
            if (TemplatePointSelector.ActivePoint != null)
            {
                // This mirrors the hover priority order, point first and then entity.
                EntityId = TemplatePointSelector.ActivePoint.Point.Id;
            }
            // If any entities are selected, use them.
            else if (ActiveEntity != null)
            {
                EntityId = ActiveEntity.Entity.PersistentId;
            }
            else
            {
                return;
            }

            // EntityId has already been overwritten when this check fails. The click then only
            // leaves a status message, and the next accepted click sets EntityId again.
            if (string.IsNullOrEmpty(Properties.VariableName))
            {
                SetStatusText(Resources.CreateControlNoVariableNameError);
                return;
            }

            Accept();
        }

        /// <summary>
        /// Releases the point selector created in the constructor before the base class cleans up.
        /// </summary>
        public override void Cleanup()
        {
            TemplatePointSelector.Cleanup();
            base.Cleanup();
        }
    }
}
