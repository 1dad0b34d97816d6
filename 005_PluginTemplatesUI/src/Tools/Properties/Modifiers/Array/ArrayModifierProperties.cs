/*
 * View model for a rectangular array modifier. The constructor copies the angle, rows, columns and
 * X/Y spacing into local fields; setters validate and update those fields. `GetNewControl` then
 * builds a new modifier from them via `With`, and `ControlUpdated` points `_arrayModifier` at the
 * resulting control. Each quantity is held as a variable name plus a literal value, and each
 * variable can be removed by a command.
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

namespace Plugin.Templates.UI.Tools.Properties.Modifiers.Array
{
    public sealed class ArrayModifierProperties : ControlProperties
    {
        #region Fields

        /// <summary>
        /// Holds the current modifier, which is the source for `With` and is replaced in
        /// `ControlUpdated`.
        /// </summary>
        private ArrayModifier _arrayModifier;

        private VariablePicker _picker;

        private object _propertiesView;

        private double? _angle;

        private string _rowsVariableName;
        private double? _rowsValue;
        private RelayCommand _removeRowsVariableCommand;

        private string _columnsVariableName;
        private double? _columnsValue;
        private RelayCommand _removeColumnsVariableCommand;

        private string _xSpacingVariableName;
        private double? _xSpacingValue;
        private RelayCommand _removeXSpacingVariableCommand;

        private string _ySpacingVariableName;
        private double? _ySpacingValue;
        private RelayCommand _removeYSpacingVariableCommand;

        #endregion

        #region Construction

        public ArrayModifierProperties(IEditor editor,
                                       global::Templates.Engine.Controls.Control control, 
                                       ControlPositionerType controlType) 
            : base(editor,
                   control,
                   controlType)
        {
            // With a null control, every copied field stays at its default.
            if (control == null)
            {
                return;
            }

            // The cast throws `InvalidCastException` if the control is not an `ArrayModifier`.
            _arrayModifier = (ArrayModifier) control;
            _angle = _arrayModifier.Angle;
            _rowsVariableName = _arrayModifier.RowsVariableName;
            _rowsValue = _arrayModifier.RowsValue;
            _columnsVariableName = _arrayModifier.ColumnsVariableName;
            _columnsValue = _arrayModifier.ColumnsValue;
            _xSpacingVariableName = _arrayModifier.XSpacingVariableName;
            _xSpacingValue = _arrayModifier.XSpacingValue;
            _ySpacingVariableName = _arrayModifier.YSpacingVariableName;
            _ySpacingValue = _arrayModifier.YSpacingValue;
        }

        #endregion

        #region Overrides of ControlProperties

        public override string ImageName => "DuplicateArray";

        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, true, false, null));

        public override object PropertiesView => _propertiesView ?? (_propertiesView = new ArrayModifierPropertiesView{DataContext = this});

        protected override string GetControlName() => Plugin.Templates.UI.Properties.Resources.Array;

        /// <summary>
        /// The new control is built from the locally edited fields, not from the modifier's current
        /// values, so edits made here are what get applied.
        /// </summary>
        protected override global::Templates.Engine.Controls.Control GetNewControl()
        {
            var result = _arrayModifier.With(
                                            _angle, 
                                            _rowsVariableName,
                                            _rowsValue, 
                                            _columnsVariableName,
                                            _columnsValue,
                                            _xSpacingVariableName,
                                            _xSpacingValue,
                                            _ySpacingVariableName,
                                            _ySpacingValue
                                            );

            return result;
        }

        /// <summary>
        /// Resyncs the cached modifier after the base replaces `Control`, so the next `With` starts
        /// from the latest control.
        /// </summary>
        protected override void ControlUpdated()
        {
            _arrayModifier = (ArrayModifier)Control;
        }

        #endregion

        #region Angle

        public string Angle
        {
            get
            {
                // Invariant culture keeps the decimal point independent of the user's locale.
                return _angle == null ? string.Empty : _angle.Value.ToString(CultureInfo.InvariantCulture);
            }

            set
            {
                // An empty entry clears the angle and updates the binding only; no control change
                // or `AngleChangedAction` is raised.
                if (string.IsNullOrEmpty(value))
                {
                    _angle = null;
                    RaisePropertyChanged(() => Angle);
                    return;
                }

                // Text that does not parse is ignored silently.
                if (value.TryParse(NumberFormatInfo.InvariantInfo, out var angle))
                {
                    SetAngle(angle);
                }
            }
        }

        /// <summary>
        /// When no function is set, the angle can always be changed.
        /// </summary>
        public bool CanChangeAngle => CanChangeAngleFunction == null || CanChangeAngleFunction();

        public Func<bool> CanChangeAngleFunction { get; set; }

        public Action AngleChangedAction { get; set; }

        /// <summary>
        /// A missing angle is treated as 0.
        /// </summary>
        public double NativeAngle => _angle ?? 0;

        public void SetAngle(double value)
        {
            // Changes under 0.001 are dropped, for example 45 to 45.0005. This also prevents a
            // loop when `AngleChangedAction` echoes a value back through `SetAngle`.
            if (_angle != null && Math.Abs(_angle.Value - value) < .001)
            {
                return;
            }

            // The stored value is the result of `ConstrainAngle(true)`, so it can differ from the
            // value passed in.
            _angle = value.ConstrainAngle(true);
            RaisePropertyChanged(()=>Angle);
            ControlPropertyChanged();
            // Runs last, after the binding update and the control rebuild request.
            AngleChangedAction?.Invoke();
        }

        /// <summary>
        /// Call this when the result of `CanChangeAngleFunction` may have changed, so bindings on
        /// `CanChangeAngle` refresh.
        /// </summary>
        public void RaiseCanChangeAngleChanged()
        {
            RaisePropertyChanged(()=>CanChangeAngle);
        }

        #endregion

        #region RowsVariable

        public string RowsVariableName
        {
            get
            {
                return _rowsVariableName;
            }
            set
            {
                // Setting a name is ignored while variables are applied, or when the name is
                // unchanged.
                if (SelectedPattern.VariablesApplied || value == _rowsVariableName)
                {
                    return;
                }

                Set(() => RowsVariableName, ref _rowsVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string RowsValue
        {
            get
            {
                return _rowsValue == null ? "" : _rowsValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // `ValidateAndSet` is given `ValidateRowsValue` as its check on the parsed number.
                ValidateAndSet(()=>RowsValue, ref _rowsValue, value, ValidateRowsValue);
            }
        }

        /// <summary>
        /// A missing rows value is treated as 1.
        /// </summary>
        public double NativeRowsValue => _rowsValue ?? 1;

        private bool ValidateRowsValue(double value)
        {
            // Once a value exists, a change must be at least 1: for example 3 to 4 is accepted, 3
            // to 3.5 is rejected. The first value is always accepted.
            return _rowsValue == null || Math.Abs(value - _rowsValue.Value) >= 1.0;
        }

        public RelayCommand RemoveRowsVariableCommand => _removeRowsVariableCommand ?? (_removeRowsVariableCommand = new RelayCommand(RemoveRowsVariable));

        private void RemoveRowsVariable()
        {
            // Clearing goes through the property setter, so it does nothing while variables are
            // applied.
            RowsVariableName = string.Empty;
        }

        #endregion

        #region ColumnsVariable

        public string ColumnsVariableName
        {
            get
            {
                return _columnsVariableName;
            }
            set
            {
                if (SelectedPattern.VariablesApplied || value == _columnsVariableName)
                {
                    return;
                }

                Set(() => ColumnsVariableName, ref _columnsVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string ColumnsValue
        {
            get
            {
                return _columnsValue == null ? "" : _columnsValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // The columns value follows the same rule as rows: a change must be at least 1
                // once a value exists.
                ValidateAndSet(()=>ColumnsValue, ref _columnsValue, value, ValidateColumnsValue);
            }
        }

        /// <summary>
        /// A missing columns value is treated as 1.
        /// </summary>
        public double NativeColumnsValue => _columnsValue ?? 1;

        private bool ValidateColumnsValue(double value)
        {
            return _columnsValue == null || Math.Abs(value - _columnsValue.Value) >= 1.0;
        }

        public RelayCommand RemoveColumnsVariableCommand => _removeColumnsVariableCommand ?? (_removeColumnsVariableCommand = new RelayCommand(RemoveColumnsVariable));

        private void RemoveColumnsVariable()
        {
            ColumnsVariableName = string.Empty;
        }

        #endregion

        #region XSpacingVariable

        public string XSpacingVariableName
        {
            get
            {
                return _xSpacingVariableName;
            }
            set
            {
                if (SelectedPattern.VariablesApplied || value == _xSpacingVariableName)
                {
                    return;
                }

                Set(() => XSpacingVariableName, ref _xSpacingVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string XSpacingValue
        {
            get
            {
                return _xSpacingValue == null ? "" : _xSpacingValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                ValidateAndSet(()=>XSpacingValue, ref _xSpacingValue, value, ValidateXSpacingValue);
            }
        }

        /// <summary>
        /// A missing X spacing is treated as 0.
        /// </summary>
        public double NativeXSpacingValue => _xSpacingValue ?? 0;

        private bool ValidateXSpacingValue(double value)
        {
            // Negative spacing is rejected. After that, any change of at least 0.00001 is
            // accepted, for example 2 to 2.5.
            if (value < 0)
            {
                return false;
            }

            return _xSpacingValue == null || Math.Abs(value - _xSpacingValue.Value) >= .00001;
        }

        public RelayCommand RemoveXSpacingVariableCommand => _removeXSpacingVariableCommand ?? (_removeXSpacingVariableCommand = new RelayCommand(RemoveXSpacingVariable));

        private void RemoveXSpacingVariable()
        {
            XSpacingVariableName = string.Empty;
        }

        #endregion

        #region YSpacingVariable

        public string YSpacingVariableName
        {
            get
            {
                return _ySpacingVariableName;
            }
            set
            {
                if (SelectedPattern.VariablesApplied || value == _ySpacingVariableName)
                {
                    return;
                }

                Set(() => YSpacingVariableName, ref _ySpacingVariableName, value);

                ControlPropertyChanged();
            }
        }

        public string YSpacingValue
        {
            get
            {
                return _ySpacingValue == null ? "" : _ySpacingValue.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                ValidateAndSet(()=>YSpacingValue, ref _ySpacingValue, value, ValidateYSpacingValue);
            }
        }

        /// <summary>
        /// A missing Y spacing is treated as 0.
        /// </summary>
        public double NativeYSpacingValue => _ySpacingValue ?? 0;

        /// <summary>
        /// Same rule as X spacing: negative values are rejected, and changes under 0.00001 are
        /// ignored.
        /// </summary>
        private bool ValidateYSpacingValue(double value)
        {
            if (value < 0)
            {
                return false;
            }

            return _ySpacingValue == null || Math.Abs(value - _ySpacingValue.Value) >= .00001;
        }

        public RelayCommand RemoveYSpacingVariableCommand => _removeYSpacingVariableCommand ?? (_removeYSpacingVariableCommand = new RelayCommand(RemoveYSpacingVariable));

        private void RemoveYSpacingVariable()
        {
            YSpacingVariableName = string.Empty;
        }

        #endregion
    }
}
