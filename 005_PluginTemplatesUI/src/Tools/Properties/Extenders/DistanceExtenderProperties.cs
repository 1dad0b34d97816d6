/*
 * Holds the property models and point validators for extenders, which are two-point controls with
 * a direction. ExtenderProperties adds direction, undetermined-path state and measured-variable
 * filtering to TwoPointControlProperties. DistanceExtenderProperties only substitutes a stricter
 * validator and turns off control-type enforcement. Each validator keeps an (IEditor,
 * ControlPositionerType) constructor, because GetValidator locates and invokes exactly that
 * signature by reflection and throws when it is absent.
 */
using System;
using System.Linq;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using Plugin.Templates.UI.Tools.Properties.Editing;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Plugin.Templates.UI.Tools.Properties.Extenders
{
    /// <summary>
    /// Differs from its base only in validation: reversal checks use
    /// DistanceExtenderPointValidator, and CanReverse passes false for control-type enforcement.
    /// </summary>
    internal sealed class DistanceExtenderProperties : ExtenderProperties
    {
        public DistanceExtenderProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType) { }
        protected override Type PointValidatorType => typeof(DistanceExtenderPointValidator);
        protected override bool EnforceControlType => false;
    }

    /// <summary>
    /// Adds no rules of its own and gives ExtenderProperties a concrete validator type to
    /// construct.
    /// </summary>
    internal sealed class ExtenderPointValidator : PointValidator
    {
        #region Constructor/Factory Methods
        public ExtenderPointValidator(IEditor editor, ControlPositionerType controlType)
            : base(editor, controlType)
        { }
        #endregion
    }

    internal sealed class DistanceExtenderPointValidator : PointValidator
    {
        #region Constructor/Factory Methods
        public DistanceExtenderPointValidator(IEditor editor, ControlPositionerType controlType)
            : base(editor, controlType)
        { }
        #endregion

        /// <summary>
        /// An end point is refused when a Distance positioner already starts at the other point,
        /// checked in both directions. The enforceType argument is ignored, and false is passed to
        /// the base check.
        /// </summary>
        public override bool IsEndPointValid(TemplatePoint point, TemplatePoint start, bool enforceType = true)
        {
            if (point.Positioners.AnyPositionersOfTypeStartingAt(ControlPositionerType.Distance,
                start.Id))
                return false;
            if (start.Positioners.AnyPositionersOfTypeStartingAt(ControlPositionerType.Distance,
                point.Id))
                return false;
            return base.IsEndPointValid(point, start, false);
        }
    }

    internal class ExtenderProperties : TwoPointControlProperties
    {
        #region Fields
        private ControlDirection _direction;
        private VariablePicker _picker;
        private object _propertiesView;
        private VariableCollection _templateVariables;
        #endregion
        #region Constructor/Factory Methods
        public ExtenderProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        {
            // A null or non-Extender control leaves the direction at its default and the flag
            // false. For a null control the base also creates no validator, so CanReverseControl
            // is false.
            var extender = control as Extender;
            if (extender == null)
                return;
            if (extender.IsUndeterminedPathExtender)
                IsControlUndeterminedPathExtender = true;
            _direction = extender.Direction;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Measured-length variables are allowed while no control exists or the control permits
        /// them, and each candidate is screened by IsMeasuredVariableValid.
        /// </summary>
        public override VariablePicker VariablePicker =>
            _picker ?? (_picker = new VariablePicker(
                Editor,
                this,
                Control == null || Control.CanUseMeasuredLengthVariable,
                variableFilterFunction: IsMeasuredVariableValid));

        public bool IsControlUndeterminedPathExtender { get; }
        public override object PropertiesView => _propertiesView ?? (
            _propertiesView = new PropertiesView { DataContext = this });
        protected override Type PointValidatorType => typeof(ExtenderPointValidator);
        #endregion

        public override string ImageName
        {
            get
            {
                // Distance, Vertical and Horizontal are supported; anything else throws.
                switch (ControlType)
                {
                    case ControlPositionerType.Distance:
                        return "ExtendersDistance";
                    case ControlPositionerType.Vertical:
                        return "ExtendersVertical";
                    case ControlPositionerType.Horizontal:
                        return "ExtendersHorizontal";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #region Construction Methods
        /// <summary>
        /// Basic-data and global variables are combined on first use and the result is reused.
        /// </summary>
        private VariableCollection TemplateVariables => _templateVariables ?? (
            _templateVariables = VariableCollection.GetCombinedVariables(Editor.TemplateDefinition.Template.BasicData, Editor.TemplateDefinition.Template.GlobalVariables));

        protected override string GetControlName()
        {
            return Plugin.Templates.UI.Properties.Resources.Extender;
        }

        protected override Control GetNewControl()
        {
            // The offset passed here is zero when none is set.
            return ((Extender)Control).With(
                VariableName,
                NativeValue,
                _startId,
                _endId,
                NativeOffset,
                controlType: null,
                direction: _direction,
                orientationDetermined: null);
        }
        #endregion

        protected override void Reverse()
        {
            // The direction flips before base.Reverse swaps the endpoints and raises
            // ControlPropertyChanged, so listeners already see the new direction.
            _direction = EngineUtilities.GetOppositeDirection(_direction);
            base.Reverse();
        }

        /// <summary>
        /// Rejects a variable when it, or a measured variable in its expression, is the variable of
        /// a Measure adjuster in the selected pattern. For example, if L is M1 * 2 and a Measure
        /// adjuster uses M1, L is rejected.
        /// </summary>
        private bool IsMeasuredVariableValid(Variable variable)
        {
            var measuredVars = new System.Collections.Generic.List<string>();
            if (variable.Type == ValueType.Measured)
                measuredVars.Add(variable.Name);
            else if (variable.ExpressionUsesMeasuredLength)
            {
                measuredVars.Add(variable.Name);
                // Only variable tokens that resolve to a measured variable in the combined
                // collection are added.
                measuredVars.AddRange(FormulaInterpreter
                    .BreakAlgebraicFormula(variable.Expression)
                    .Where(t => t.Key == FormulaElementType.Variable &&
                                TemplateVariables.TryGetVariableByName(t.Value, out Variable v) &&
                                v.Type == ValueType.Measured)
                    .Select(t => t.Value));
            }
            if (!measuredVars.Any())
                return true;
            return SelectedPattern.Pattern.Controls.Adjusters
                .Where(a => a.ControlType == ControlPositionerType.Measure)
                .All(adjuster => !measuredVars.Contains(adjuster.VariableName));
        }
    }
}
