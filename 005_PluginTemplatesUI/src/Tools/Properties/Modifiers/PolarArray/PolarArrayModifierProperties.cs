/*
 * View model for a polar array modifier. It copies the angle to fill and the count from the
 * control into local fields, lets the view edit each as a variable name or a literal value, and
 * rebuilds the modifier with `With` in `GetNewControl`. `ControlUpdated` refreshes the cached
 * modifier. It offers two pickers: one unfiltered and one limited to angle variables.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Globalization;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Modifiers;

namespace Plugin.Templates.UI.Tools.Properties.Modifiers.PolarArray
{
    public sealed class PolarArrayModifierProperties : ControlProperties
    {
        #region Fields

        /// <summary>
        /// Holds the current modifier, which is the source for `With` and is replaced in
        /// `ControlUpdated`.
        /// </summary>
        private PolarArrayModifier _polarArrayModifier;

        private VariablePicker _picker;
        private VariablePicker _anglePicker;

        private object _propertiesView;

        private string _angleToFillVariableName;
        private double? _angleToFillValue;
        private RelayCommand _removeAngleToFillVariableCommand;

        private string _countVariableName;
        private double? _countValue;
        private RelayCommand _removeCountVariableCommand;

        #endregion

        #region Construction

        public PolarArrayModifierProperties(IEditor editor,
                                            global::Templates.Engine.Controls.Control control, 
                                            ControlPositionerType controlType) 
            : base(editor,
                   control,
                   controlType)
        {
            // With a null control, the fields keep their defaults.
            if (control == null)
            {
                return;
            }

            // The cast throws if the control is not a `PolarArrayModifier`.
            _polarArrayModifier = (PolarArrayModifier) control;
            _angleToFillVariableName = _polarArrayModifier.AngleToFillVariableName;
            _angleToFillValue = _polarArrayModifier.AngleToFillValue;
            _countVariableName = _polarArrayModifier.CountVariableName;
            _countValue = _polarArrayModifier.CountValue;
        }

        #endregion

        #region Overrides of ControlProperties

        public override string ImageName => "DuplicatePolar";

        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, true, false, null));

        /// <summary>
        /// A separate picker for the angle-to-fill field that lists only angle-typed variables; it
        /// is built once on first access.
        /// </summary>
        public VariablePicker AngleVariablePicker => _anglePicker ?? (_anglePicker = new VariablePicker(Editor, this, false, false, v => v.Type==global::Templates.Engine.Variables.ValueType.Angle));


        public override object PropertiesView => _propertiesView ?? (_propertiesView = new PolarArrayModifierPropertiesView{DataContext = this});

        protected override string GetControlName() => Plugin.Templates.UI.Properties.Resources.PolarArray;

        /// <summary>
        /// The result is built from the local fields, so it reflects edits made in this view.
        /// </summary>
        protected override global::Templates.Engine.Controls.Control GetNewControl()
        {
            var result = _polarArrayModifier.With(
                                _angleToFillVariableName
                                , _angleToFillValue
                                , _countVariableName
                                , _countValue
                               );

            return result;
        }

        /// <summary>
        /// Keeps `_polarArrayModifier` pointing at the latest control, so the next `With` call
        /// builds on it.
        /// </summary>
        protected override void ControlUpdated()
        {
            _polarArrayModifier = (PolarArrayModifier)Control;
        }

        #endregion

        #region AngleToFillVariable

        public string AngleToFillVariableName
        {
            get
            {
                return _angleToFillVariableName;
            }
            set
            {
                // Ignored while variables are applied to the selected pattern, or when the name
                // has not changed.
                if (SelectedPattern.VariablesApplied || value == _angleToFillVariableName)
                {
                    return;
                }

                Set(() => AngleToFillVariableName, ref _angleToFillVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string AngleToFillValue
        {
            get
            {
                return _angleToFillValue == null ? "" : _angleToFillValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // Parsing and storing go through `ValidateAndSet`, with `ValidateAngleToFillValue`
                // as the check.
                ValidateAndSet(()=>AngleToFillValue, ref _angleToFillValue, value, ValidateAngleToFillValue);
            }
        }

        /// <summary>
        /// A missing angle to fill is treated as 0.
        /// </summary>
        public double NativeAngleToFillValue => _angleToFillValue ?? 0;

        private bool ValidateAngleToFillValue(double value)
        {
            // Changes under 0.001 are rejected once a value exists, for example 90 to 90.0005.
            // There is no range check, so negative values or values over 360 pass.
            return _angleToFillValue == null || Math.Abs(value - _angleToFillValue.Value) >= .001;
        }

        public RelayCommand RemoveAngleToFillVariableCommand => _removeAngleToFillVariableCommand ?? (_removeAngleToFillVariableCommand = new RelayCommand(RemoveAngleToFillVariable));

        private void RemoveAngleToFillVariable()
        {
            // Goes through the setter, so removal does nothing while variables are applied.
            AngleToFillVariableName = string.Empty;
        }

        #endregion

        #region CountVariable

        public string CountVariableName
        {
            get
            {
                return _countVariableName;
            }
            set
            {
                if (SelectedPattern.VariablesApplied || value == _countVariableName)
                {
                    return;
                }

                // `ControlPropertyChanged` is called only after a real change has been stored.
                Set(() => CountVariableName, ref _countVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string CountValue
        {
            get
            {
                return _countValue == null ? "" : _countValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                ValidateAndSet(() => CountValue, ref _countValue, value, ValidateCountValue);
            }
        }

        /// <summary>
        /// A missing count is treated as 1.
        /// </summary>
        public double NativeCountValue => _countValue ?? 1;

        private bool ValidateCountValue(double value)
        {
            // Any change of at least 0.00001 is accepted, so fractional counts such as 3 to 3.5
            // pass this check.
            return _countValue == null || Math.Abs(value - _countValue.Value) >= .00001;
        }

        public RelayCommand RemoveCountVariableCommand => _removeCountVariableCommand ?? (_removeCountVariableCommand = new RelayCommand(RemoveCountVariable));

        private void RemoveCountVariable()
        {
            // Clearing through the setter applies the same variables-applied guard.
            CountVariableName = string.Empty;
        }

        #endregion
    }
}
