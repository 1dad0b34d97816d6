/*
 * Tool adjuster panel that swaps in its own variable picker, with different flags from the base
 * one, and a lazily built properties view bound to itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Adjusters.Tool
{
    internal sealed class ToolAdjusterProperties : AdjusterProperties
    {
        private VariablePicker _picker;
        private object _view;

        public ToolAdjusterProperties(IEditor editor,
                                    global::Templates.Engine.Controls.Control control, 
                                    ControlPositionerType controlType) 
            : base(
                editor, 
                control, 
                controlType)
        {

        }

        /// <summary>
        /// This field hides the base class's private `_picker`, so the base picker is never built
        /// for this instance.
        /// </summary>
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, false, true, null));

        /// <summary>
        /// The view is created once with this object as its `DataContext` and then reused.
        /// </summary>
        public override object PropertiesView => _view ?? (_view = new PropertiesView { DataContext = this });
    }
}
