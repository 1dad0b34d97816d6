using System;
using System.Globalization;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using GalaSoft.MvvmLight.CommandWpf;
using Templates.Engine;
using Templates.Engine.Controls;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Plugin.Templates.UI.Tools.Properties.Editing;

namespace Plugin.Templates.UI.Tools.Properties
{
    /// <summary>
    /// Base for property panels of controls that join a start point and an end point with an
    /// optional offset. The ids and offset are edited locally and only written back through
    /// GetNewControl.
    /// </summary>
    internal abstract class TwoPointControlProperties : ControlProperties
    {
        #region Fields
        private double? _offset;
        private TwoPointControl _twoPointControl;
        private readonly PointValidator _pointValidator;
        protected Guid _startId;
        protected Guid _endId;
        private VariablePicker _picker;
        #endregion
        #region Constructor/Factory Methods
        protected TwoPointControlProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        {
            // With no control there is nothing to copy, so the validator stays null and
            // CanReverseControl reports false.
            if (control == null)
                return;
            // The validator is built from the subclass's PointValidatorType, which is read here
            // during base construction, so overrides must not depend on fields set in their own
            // constructors.
            _pointValidator = GetValidator(editor);
            _twoPointControl = (TwoPointControl)control;
            _offset = _twoPointControl.Offset;
            _startId = _twoPointControl.StartPointId;
            _endId = _twoPointControl.EndPointId;
        }
        #endregion
        #region Properties
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, allowMeasuredLengths: false));
        /// <summary>Indicates whether or not the offset can be changed.</summary>
        public bool CanChangeOffset => CanChangeOffsetFunction == null || CanChangeOffsetFunction();
        /// <summary>Function that can be set to indicate whether or not there area any restrictions on changing the offset.</summary>
        public Func<bool> CanChangeOffsetFunction { get; set; }
        /// <summary>Action that can be called in response to changes to the offset.</summary>
        public Action OffsetChangedAction { get; set; }
        public virtual string Offset
        {
            get
            {
                // A null offset shows as an empty box rather than zero, so "no offset" stays
                // distinct from an offset of 0.
                return _offset == null
                    ? ""
                    : _offset.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // Clearing the box sets the offset to null without calling OffsetChangedAction or
                // ControlPropertyChanged. Text that does not parse is ignored and the old value is
                // kept.
                if (string.IsNullOrEmpty(value))
                {
                    _offset = null;
                    RaisePropertyChanged(() => Offset);
                }
                else
                {
                    double offset;
                    if (DoubleExtensions.TryParse(value, NumberFormatInfo.InvariantInfo, out offset))
                        SetOffset(offset);
                }
            }
        }
        /// <summary>
        /// Null reads as 0 for consumers that need a number.
        /// </summary>
        public double NativeOffset => _offset ?? 0;
        /// <summary>
        /// Sets the offset in a manner that raises the PropertyChanged event for the Offset
        /// parameter, which will cause the Offset textbox to be updated when the change
        /// does not originate from a change to the Offset textbox itself.
        /// 
        /// It also calls the OffsetChangedAction.
        /// </summary>
        public void SetOffset(double value)
        {
            // Changes smaller than 1E-5 are ignored. This stops a parse and reformat round trip
            // from re-raising the change events.
            if (_offset.HasValue && Math.Abs(_offset.Value - value) < 1E-5)
                return;
            _offset = value;
            RaisePropertyChanged(() => Offset);
            ControlPropertyChanged();
            OffsetChangedAction?.Invoke();
        }
        /// <summary>
        /// Can be called when changing the offset is the side effect of an intentional property change,
        /// such as part of a reversal; does not call any observers, such as OffsetChangedAction or
        /// an equivalent.
        /// </summary>
        public void DirectSetOffset(double value)
        {
            _offset = value;
        }
        #endregion
        #region Construction Methods
        protected override Control GetNewControl()
        {
            // Passes the nullable offset, so a cleared offset stays null in the rebuilt control.
            return _twoPointControl.With(
                VariableName,
                NativeValue,
                _startId,
                _endId,
                _offset);
        }
        #endregion
        public void RaiseCanChangeOffsetChanged() => RaisePropertyChanged(() => CanChangeOffset);

        #region Reverse Control
        private RelayCommand _reverseCommand;
        public RelayCommand ReverseCommand =>
            _reverseCommand ?? (_reverseCommand = new RelayCommand(Reverse, CanReverse));

        /// <summary>
        /// Swaps the ends. Only a SimpleDistance offset is negated, because it is measured from
        /// start to end; a null offset stays null.
        /// </summary>
        protected virtual void Reverse()
        {
            var temp = _startId;
            _startId = _endId;
            _endId = temp;
            if (ControlType == ControlPositionerType.Distance)
                _offset = -_offset;
            ControlPropertyChanged();
        }

        protected bool CanReverse()
        {
            if (!CanReverseControl)
                return false;
            // Checks against the stored control's original ids, not the locally swapped ones, so
            // the check matches the saved control until ControlUpdated runs.
            if (!Editor.SelectedPattern.TemplatePoints.ContainsKey(_twoPointControl.StartPointId) ||
                !Editor.SelectedPattern.TemplatePoints.ContainsKey(_twoPointControl.EndPointId))
                return false;
            var startPoint = Editor.SelectedPattern.TemplatePoints[_twoPointControl.StartPointId];
            var endPoint = Editor.SelectedPattern.TemplatePoints[_twoPointControl.EndPointId];
            // After reversal the current end becomes the start, so it must pass the start-point
            // rule.
            if (!_pointValidator.IsStartPointValid(endPoint))
                return false;
            // The placeholder start point has no id or positioners, so only type rules on the old
            // start are checked, not links to another point.
            return _pointValidator.IsEndPointValid(startPoint, new TemplatePoint(Point2d.Zero, null, null, null, null, null, false), EnforceControlType);
        }

        protected virtual bool EnforceControlType { get; } = true;

        public bool CanReverseControl
        {
            get { return Control != null && _pointValidator != null && Editor.SelectedPattern != null; }
        }
        #endregion

        /// <summary>
        /// Refreshes the cached control after a save so CanReverse checks the new ids.
        /// </summary>
        protected override void ControlUpdated()
        {
            _twoPointControl = (TwoPointControl)Control;
            ReverseCommand.RaiseCanExecuteChanged();
        }

        protected abstract Type PointValidatorType { get; }

        private PointValidator GetValidator(IEditor editor)
        {
            if (PointValidatorType == null)
                return null;
            // Validators must expose a public (IEditor, ControlPositionerType) constructor; if
            // none exists, this throws rather than leaving a null validator.
            var constructor = PointValidatorType.GetConstructor(new[] { typeof(IEditor), typeof(ControlPositionerType) });
            if (constructor == null)
                throw new InvalidOperationException("Could not find constructor info for point validator.");
            return (PointValidator)constructor.Invoke(new object[] { editor, ControlType });
        }
    }
}
