using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using System;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Expanders;
using System.Linq.Expressions;

namespace Plugin.Templates.UI.Tools.Properties.Expanders
{
    internal sealed class ExpanderProperties : ControlProperties
    {
        #region Fields
        private float _fraction;
        private bool _positiveValueChecked;
        private bool _negativeValueChecked;
        private ControlDirection _direction;
        private readonly ControlDirection _positiveDirection;
        private readonly ControlDirection _negativeDirection;
        private VariablePicker _picker;
        private object _view;
        #endregion
        #region Constructor/Factory Methods
        /// <summary>
        /// Positive and negative directions come from the caller, so one class serves both
        /// horizontal and vertical expanders.
        /// </summary>
        public ExpanderProperties(IEditor editor, Control control, ControlPositionerType controlType, ControlDirection positiveDirection, ControlDirection negativeDirection)
            : base(editor, control, controlType)
        {
            _positiveDirection = positiveDirection;
            _negativeDirection = negativeDirection;
            var expander = control as Expander;
            if (expander == null)
                return;
            _fraction = expander.FractionOfPattern;
            _direction = expander.Direction;
            _positiveValueChecked = _direction == _positiveDirection;
            // Exactly one of the two options starts checked. A non-Expander control leaves both
            // unchecked.
            _negativeValueChecked = !_positiveValueChecked;
        }
        #endregion
        #region Properties
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, allowMeasuredLengths: false));
        /// <summary>Indicates whether the positive value is checked.</summary>
        public bool PositiveValueChecked
        {
            get { return _positiveValueChecked; }
            // Unchecking does nothing further. Only checking sets the direction and clears the
            // other box, so the two act as a radio pair.
            set
            {
                Set(() => PositiveValueChecked, ref _positiveValueChecked, value);
                if (!value)
                    return;
                Direction = _positiveDirection;
                // Clearing the other box returns early in its setter because the value is false,
                // so this does not recurse.
                NegativeValueChecked = false;
                ControlPropertyChanged();
                PropertyChangedAction?.Invoke();
            }
        }
        /// <summary>Indicates whether the negative value is checked.</summary>
        public bool NegativeValueChecked
        {
            get { return _negativeValueChecked; }
            set
            {
                Set(() => NegativeValueChecked, ref _negativeValueChecked, value);
                if (!value)
                    return;
                Direction = _negativeDirection;
                PositiveValueChecked = false;
                ControlPropertyChanged();
                PropertyChangedAction?.Invoke();
            }
        }
        /// <summary>Indicates the direction in which the expander is set to expand.</summary>
        public ControlDirection Direction
        {
            get { return _direction; }
            set { Set(() => Direction, ref _direction, value); }
        }
        /// <summary>Indicates what the direction for "positive" checkbox expansion will be.</summary>
        public ControlDirection PositiveDirection => _positiveDirection;
        /// <summary>Indicates what the direction for "negative" checkbox expansion will be.</summary>
        public ControlDirection NegativeDirection => _negativeDirection;
        /// <summary>Indicates whether or not the direction associated with this expander can be changed.</summary>
        public bool CanChangeDirection => CanChangeDirectionFunction == null || CanChangeDirectionFunction();
        /// <summary>Function that can be set to indicate whether or not there area any restrictions on changing the direction.</summary>
        public Func<bool> CanChangeDirectionFunction { get; set; }
        /// <summary>Action that can be called in response to changes to the properties.</summary>
        public Action PropertyChangedAction { get; set; }
        /// <summary>Indicates the amount by which the boundaries should be moved.</summary>
        public float Fraction => _fraction;
        /// <summary>Represents the fraction as a percentage of the total value. When being set, the value is normalized to lie between 0 and 100.</summary>
        public float Percentage
        {
            get { return _fraction * 100; }
            // Values are clamped to 0..100 before storing as a fraction. For example, 150 is
            // stored as 1.0 and -5 as 0.
            set
            {
                var percentage = value;
                if (percentage > 100)
                    percentage = 100;
                else if (percentage < 0)
                    percentage = 0;
                // Set compares the fraction against the percentage expression, so the change event
                // carries the Percentage name while the field holds value/100.
                Set(() => Percentage, ref _fraction, percentage / 100);
                ControlPropertyChanged();
                PropertyChangedAction?.Invoke();
            }
        }
        #endregion
        public override string ImageName
        {
            get
            {
                switch (ControlType)
                {
                    case ControlPositionerType.Horizontal:
                        return "ExpandersHorizontal";
                    case ControlPositionerType.Vertical:
                        return "ExpandersVertical";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override object PropertiesView => _view ??
            (_view = new PropertiesView { DataContext = this });

        protected override string GetControlName()
        {
            return Plugin.Templates.UI.Properties.Resources.Expander;
        }

        public void RaiseCanChangeDirectionChanged() => RaisePropertyChanged(() => CanChangeDirection);

        protected override Control GetNewControl()
        {
            return ((Expander)Control).With(
                VariableName,
                NativeValue,
                _fraction,
                _direction);
        }
    }
}
