/*
 * Tangent adjuster panel that keeps the base picker, icon and name unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using GalaSoft.MvvmLight.CommandWpf;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.Tangent
{
    internal sealed class TangentAdjusterProperties : AdjusterProperties
    {
        public TangentAdjusterProperties(IEditor editor,
                                   global::Templates.Engine.Controls.Control control, 
                                   ControlPositionerType controlType) 
            : base(
                editor, 
                control, 
                controlType)
        {
        }

        /// <summary>
        /// Returns null, so this adjuster has no properties view of its own, unlike the tool
        /// adjuster, which builds one.
        /// </summary>
        public override object PropertiesView => null;
    }
}
