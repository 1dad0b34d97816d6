/*
 * Adjuster properties for adjustment-point controls; it adds nothing to AdjusterProperties and
 * only forwards its constructor arguments.
 */
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.AdjustmentPoint
{
    internal sealed class AdjustmentPointProperties : AdjusterProperties
    {
        public AdjustmentPointProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        {
        }
    }
}
