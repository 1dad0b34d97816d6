/*
 * Base for the property panels of adjuster controls. It gives them a shared variable picker, an
 * icon name chosen from the positioner type, and the localized "Adjuster" control name. Subclasses
 * supply `PropertiesView` and may swap in their own picker.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties.Adjusters.Tangent;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters
{
    internal abstract class AdjusterProperties : ControlProperties
    {
        private VariablePicker _picker;

        protected AdjusterProperties(IEditor editor,
                                     global::Templates.Engine.Controls.Control control, 
                                     ControlPositionerType controlType) 
            : base(editor, 
                   control, 
                   controlType)
        {
        }

        /// <summary>
        /// The picker is built on first access and reused afterwards. It passes this panel as its
        /// owner and no variable filter.
        /// </summary>
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, true, false, null));

        public override string ImageName
        {
            get
            {
                // The icon name is chosen only from the `ControlType` given to the constructor.
                switch (ControlType)
                {
                    case ControlPositionerType.Tangent:
                        return "AdjustersTangent";
                    case ControlPositionerType.Radius:
                        return "AdjustersRadius";
                    case ControlPositionerType.Point:
                        return "AdjustersAdjustmentPoint";
                    case ControlPositionerType.Measure:
                        return "AdjustersMeasureLength";
                    case ControlPositionerType.Tool:
                        return "AdjustersTool";
                    default: 
                        // Any other positioner type throws here, so a new adjuster type needs its
                        // own case added.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Every adjuster shares one localized name from the resources, whatever its positioner
        /// type.
        /// </summary>
        protected override string GetControlName() => Plugin.Templates.UI.Properties.Resources.Adjuster;
    }
}
