/*
 * Properties for a scaling control whose single value is a factor. It starts at the control's
 * value, or 1.0, and is shown as plain invariant-culture text. Input handling is left to the base
 * `SetValue`.
 */
using System.ComponentModel;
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

namespace Plugin.Templates.UI.Tools.Properties.Modifiers.Scaling
{
    public sealed class ScalerProperties : ControlProperties
    {
        #region Fields

        private VariablePicker _picker;

        #endregion

        #region Construction

        public ScalerProperties(IEditor editor, global::Templates.Engine.Controls.Control control, ControlPositionerType controlType) : base(editor, control, controlType)
        {
            // Falls back to 1.0 when no value comes from the control, so a new scaler starts at
            // scale 1.
            _value = control?.Value ?? 1.0;
        }

        #endregion

        #region Overrides of ControlProperties

        /// <summary>
        /// Marks the factor as not being a length.
        /// </summary>
        public override bool IsLengthValue => false;

        public override string ImageName => "Scale";

        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, true, false, null));

        protected override string GetControlName() => Plugin.Templates.UI.Properties.Resources.Factor;

        public override string Value
        {
            get
            {
                // Formatted in invariant culture without an angle or length format; a null value
                // shows as empty.
                return _value == null ? "" : _value.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // Parsing and validation are handled entirely by the base `SetValue`.
                SetValue(value);
            }
        }

        #endregion
    }
}
