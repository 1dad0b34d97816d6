/*
 * Creates a measured length adjuster on either a continuous pattern entity or a point that an
 * enhancer connects through. The constructor builds a point selector filtered by IsPointValid and
 * hides the control visuals. Mouse moves try that selector first and otherwise defer to the base
 * class for entity hover. A click needs an active entity or point and a valid variable name, then
 * stores the chosen id in EntityId and calls Accept; GetControl builds the adjuster from that id.
 * Cleanup shows the hidden visuals again.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Plugin.Templates.UI.Composition;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Adjusters;
using Plugin.Templates.UI.Tools.Properties.Adjusters.MeasuredLength;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;

namespace Plugin.Templates.UI.Tools.Creation.Adjusters.MeasuredLength
{
    internal sealed class Tool : AdjusterCreationTool
    {
        /// <summary>
        /// Supplies hover activation for template points; its ActivePoint is what HandleMouseDown
        /// falls back to when no entity is active.
        /// </summary>
        private readonly TemplatePointSelector _pointSelector;
        private readonly MeasuredLengthAdjusterProperties _properties;

        private object _view;

        public Tool(IEditor editor)
            : base(editor)
        {
            _pointSelector = new TemplatePointSelector(editor, IsPointValid);
            _pointSelector.ToggleVisualStates(ToolState.None, false);

            _properties = new MeasuredLengthAdjusterProperties(editor, null, ControlType);

            // Disable controls until an entity has been selected
            ToggleControlVisuals(false);

            SetStatusText(Resources.CreateMeasuredLengthAdjusterStatus);
        }

        public override AdjusterProperties Properties => _properties;
        public override bool CanBeCreatedWithoutSelection => false;
        public override string Name => Resources.MeasuredLength;

        public override Type ElementType => typeof(MeasuredLengthAdjuster);

        protected override ControlPositionerType ControlType => ControlPositionerType.Measure;

        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });

        public override Control GetControl()
        {
            return new MeasuredLengthAdjuster(EntityId, _properties.VariableName);
        }

        /// <summary>
        /// The adjuster built in GetControl takes only an id and a name, so no value is measured
        /// from the entity here.
        /// </summary>
        protected override double GetControlValue()
        {
            return 0;
        }

        protected override void HandleMouseMove(ProfileData data)
        {
            // A valid point under the cursor wins over entity hover: returning here skips the base
            // handling for this move.
            if (_pointSelector.TryActivateVisual(Editor.InputEventManager.TrackedPoint.ToVector2(), ToolState.None))
            {
                SetViewCursor(Cursors.Hand);
                return;
            }

            base.HandleMouseMove(data);
        }

        protected override void HandleMouseDown(ProfileData data)
        {
            // The click is ignored only when both are null; an active entity or an active point is
            // enough to go on.
            if (ActiveEntity == null && _pointSelector.ActivePoint == null)
            {
                // Nothing selected.
                return;
            }

            // The name checks run before EntityId is set, so a rejected click leaves EntityId
            // unchanged and Accept is not called.
            if (string.IsNullOrEmpty(_properties.VariableName))
            {
                SetStatusText(Resources.CreateControlNoVariableNameError);
                UniformMessageBox.ShowInformation(
                    ApplicationContainer.TemplatesWindow,
                    Resources.CreateControlNoVariableNameError);
                return;
            }

            if (_properties.NameError)
            {
                SetStatusText(Resources.InvalidParameterNameStatus);
                UniformMessageBox.ShowError(
                    ApplicationContainer.TemplatesWindow,
                    Resources.InvalidParameterNameStatus);
                return;
            }

            // The entity is tested first, so when both an entity and a point are active the
            // entity's PersistentId is used, although hover gives the point priority.
            if (ActiveEntity != null)
            {
                EntityId = ActiveEntity.Entity.PersistentId;
            }
            else if (_pointSelector.ActivePoint != null)
            {
                EntityId = _pointSelector.ActivePoint.Point.Id;
            }
            else
            {
                // Should never get here, but if we do, no entity or point was selected.
                return;
            }

            Accept();
        }

        /// <summary>
        /// Only measured length adjusters block an entity here, so an entity that already carries
        /// another kind of adjuster can still take one. The ContinuousEntity pattern match also
        /// supplies the typed value the seam check needs.
        /// </summary>
        protected override bool IsEntityValid(Quaneren.Core.Entities.Entity entity, List<Adjuster> existingAdjusters)
        {
            //entity must be part of the currently selected template
            if (!SelectedPattern.Pattern.Entities.Any(e => e.PersistentId == entity.PersistentId))
            {
                return false;
            }

            //entity must be a continuous entity
            if (!(entity is ContinuousEntity continuousEntity))
            {
                return false;
            }

            //entity cannot be positioned under an existing measured length adjuster
            if (existingAdjusters.Any(a =>
                a.ControlType == ControlPositionerType.Measure &&
                a.ElementId == entity.PersistentId))
            {
                return false;
            }

            //entity cannot be a seam entity
            return !continuousEntity.IsSeamEntity(SelectedPattern.Pattern);
        }

        /// <summary>
        /// Accepts a point only when some enhancer connects through it and no measured length
        /// adjuster already targets its id; existing adjusters come from the pattern itself, not
        /// from a passed list.
        /// </summary>
        private bool IsPointValid(TemplatePoint point, ToolState state)
        {
            //point must be part of an enhancer
            if (!SelectedPattern.Pattern.Controls.Enhancers.Any(e => e.ConnectingPointId == point.Id))
            {
                return false;
            }

            //point cannot be 'positioned under' an existing adjuster.
            return !SelectedPattern.Pattern.Controls.Adjusters.Any(a =>
                a.ControlType == ControlPositionerType.Measure &&
                a.ElementId == point.Id);
        }


        /// <summary>
        /// Releases the point selector, shows the control visuals hidden in the constructor,
        /// rebuilds them, then runs the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            _pointSelector.Cleanup();

            ToggleControlVisuals(true);
            Editor.RebuildControlVisuals(null);

            base.Cleanup();
        }
    }
}
