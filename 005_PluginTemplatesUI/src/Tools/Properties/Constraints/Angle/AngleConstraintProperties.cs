/*
 * Properties for an angle constraint between two points. It binds the constraint's numeric value
 * as text, parses input in invariant culture, caps it at 360, and offers only angle-typed
 * variables in its picker. Edits are dropped while variables are applied to the selected pattern.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Globalization;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Converters;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine.Controls;
using Templates.Engine.Variables;
using Variable = Templates.Engine.Variables.Variable;

namespace Plugin.Templates.UI.Tools.Properties.Constraints.Angle
{
    internal sealed class AngleConstraintProperties : TwoPointControlProperties
    {
        #region Fields

        private VariablePicker _picker;
        private object _view;

        #endregion

        #region Construction

        public AngleConstraintProperties(IEditor editor, global::Templates.Engine.Controls.Control control, ControlPositionerType controlType) : base(editor, control, controlType)
        {

        }

        #endregion

        #region Overrides of TwoPointControlProperties

        /// <summary>
        /// The filter keeps only variables whose type is `Angle`.
        /// </summary>
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, false, false, v => v.Type == global::Templates.Engine.Variables.ValueType.Angle));

        /// <summary>
        /// Returning null means no point validator type is supplied for this constraint.
        /// </summary>
        protected override Type PointValidatorType => null;

        public override string Value
        {
            get
            {
                // The value is formatted with the angle converter's format in invariant culture; a
                // null value shows as an empty string.
                return _value?.ToString(AngleUnitsConverter.GetFormat(), CultureInfo.InvariantCulture) ?? "";
            }
            set
            {
                SetValue(value);
            }
        }

        public override bool IsLengthValue => false;

        protected override void SetValue(string value)
        {
            // Input is ignored while variables are applied to the selected pattern.
            if (SelectedPattern.VariablesApplied)
            {
                return;
            }

            // Clearing the text sets the value to null and updates the binding, but
            // `ControlPropertyChanged` is not called, so the control is not rebuilt.
            if (string.IsNullOrEmpty(value))
            {
                _value = null;
                RaisePropertyChanged(() => Value);
                return;
            }

            // Text that does not parse is dropped without any notification, so the field keeps
            // showing the previous value.
            if (!value.TryParse(NumberFormatInfo.InvariantInfo, out var angle))
            {
                return;
            }

            // Only the upper bound is capped: 400 is stored as 360, while -30 is stored as -30.
            _value = Math.Min(angle, 360.0);
            RaisePropertyChanged(()=>Value);
            ControlPropertyChanged();
        }

        #endregion

        #region Overrides of ControlProperties

        public override string ImageName => "ConstraintsAngle";

        public override object PropertiesView => _view ?? (_view = new PropertiesView {DataContext = this});

        protected override string GetControlName() => Plugin.Templates.UI.Properties.Resources.Constraint;

        #endregion

        /// <summary>
        /// This lets outside code refresh the `Offset` binding when the offset changes without
        /// going through this panel.
        /// </summary>
        public void RaiseOffsetChanged()
        {
            RaisePropertyChanged(()=>Offset);
        }
    }
}
