/*
 * Supplies the property-panel model for a horizontal or vertical constraint between two points.
 * Offset and reversal handling come from TwoPointControlProperties, which checks reversal through
 * ConstraintPointValidator. The view is created on first request.
 */
using System;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Constraints.Directional
{
    internal sealed class DirectionalConstraintProperties : TwoPointControlProperties
    {
        #region Fields
        private object _view;
        #endregion
        #region Constructor/Factory Methods
        public DirectionalConstraintProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        { }
        #endregion

        public override string ImageName
        {
            get
            {
                // Horizontal yields the hold-vertical image and Vertical the hold-horizontal one;
                // any other type throws ArgumentOutOfRangeException.
                switch (ControlType)
                {
                    case ControlPositionerType.Horizontal:
                        return "ConstraintsHoldVertical";
                    case ControlPositionerType.Vertical:
                        return "ConstraintsHoldHorizontal";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override object PropertiesView => _view ?? (
            _view = new PropertiesView { DataContext = this });

        /// <summary>
        /// The base constructor builds this type through its (IEditor, ControlPositionerType)
        /// constructor and uses it in CanReverse.
        /// </summary>
        protected override Type PointValidatorType => typeof(ConstraintPointValidator);

        protected override string GetControlName()
        {
            return Plugin.Templates.UI.Properties.Resources.Constraint;
        }
    }
}
