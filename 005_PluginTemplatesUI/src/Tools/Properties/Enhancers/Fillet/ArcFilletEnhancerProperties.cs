/*
 * Backs the arc fillet editor, checking that a fillet size fits between the connecting point and
 * its two neighbouring points. ValidateControlValue and the variable picker's filter both lead
 * into ValueInRange. ValueInRange reads its geometry from the existing ArcFilletEnhancer or,
 * before one exists, from ActiveSet.
 */
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Creation;
using Plugin.Templates.UI.Tools.Variables;
using System;
using System.Linq;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Variables;

namespace Plugin.Templates.UI.Tools.Properties.Enhancers.Fillet
{
    internal sealed class ArcFilletEnhancerProperties : EnhancerProperties
    {
        #region Fields
        private VariablePicker _picker;
        #endregion
        #region Constructor/Factory Methods
        public ArcFilletEnhancerProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        { }
        #endregion
        #region Properties
        /// <summary>
        /// Overrides the base picker so that only variables passing ValidateVariableValue are
        /// offered, meaning variables whose value fits the fillet's geometric limit.
        /// </summary>
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, false, variableFilterFunction: v => ValidateVariableValue(v.Name)));
        public ControlCreationVisualSet ActiveSet { get; set; }
        #endregion
        public override bool ValidateControlValue(double value)
        {
            double maxValue;
            return ValueInRange(value, out maxValue) && base.ValidateControlValue(value);
        }

        /// <summary>
        /// The limit is the shorter distance from the connecting point to the two points connected
        /// to it that belong to the neighbouring entities. For distances 4 and 6 the limit is 4, so
        /// 3.9 passes and 4 fails, because the test is strict.
        /// </summary>
        public bool ValueInRange(double value, out double maxValue)
        {
            TemplatePoint point;
            Guid neighboringEntityId1;
            Guid neighboringEntityId2;
            if (Control != null)
            {
                var filletEnhancer = (ArcFilletEnhancer)Control;
                point = SelectedPattern.Pattern.TemplatePoints[filletEnhancer.ConnectingPointId];
                neighboringEntityId1 = filletEnhancer.NeighboringEntityId1;
                neighboringEntityId2 = filletEnhancer.NeighboringEntityId2;
            }
            else if (ActiveSet != null)
            {
                point = ActiveSet.Point.Point;
                neighboringEntityId1 = ActiveSet.AdjacentVisual1.Entity.PersistentId;
                neighboringEntityId2 = ActiveSet.AdjacentVisual2.Entity.PersistentId;
            }
            else
            {
                // With neither a control nor an active set there is no geometry to measure, so the
                // limit reported is the value itself and only the base check applies.
                maxValue = value;
                return base.ValidateControlValue(value);
            }
            var point1 = SelectedPattern.Pattern.TemplatePoints.Find(
                p =>
                p.ConnectedPoints.Contains(point.Id) && 
                p.EntityMaps.Exists(m => m.EntityId == neighboringEntityId1));
            var point2 = SelectedPattern.Pattern.TemplatePoints.Find(
                p =>
                p.ConnectedPoints.Contains(point.Id) && 
                p.EntityMaps.Exists(m => m.EntityId == neighboringEntityId2));
            maxValue = Math.Min(point.DistanceTo(point1), point.DistanceTo(point2));
            return value < maxValue;
        }

        public bool ValidateVariableValue(string variableName)
        {
            if (string.IsNullOrEmpty(variableName))
                return true;
            Variable variable;
            // Basic data is searched before global variables, and a name found in neither is
            // rejected. An empty name, or a variable whose value can't be evaluated, is accepted.
            if (!Editor.TemplateDefinition.Template.BasicData.TryGetVariableByName(variableName, out variable) &&
                !Editor.TemplateDefinition.Template.GlobalVariables.TryGetVariableByName(variableName, out variable))
                return false;
            if (!variable.CanEvaluateValue)
                return true;
            double max;
            return ValueInRange(variable.NativeValue, out max);
        }
    }
}
