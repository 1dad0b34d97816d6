/*
 * Shared base for the horizontal and vertical constraint tools between two template points. Point
 * picking comes from TwoPointControlCreationTool with ConstraintPointValidator. This class
 * supplies DirectionalConstraintProperties, builds the DirectionalConstraint from Start and End
 * with the chosen type, and draws the preview. Subclasses supply only the control type, the offset
 * type and the name.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.Presentation.Visuals.Selectors;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Constraints.Directional;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Constraints;
using System;
using System.Windows;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Plugin.Templates.UI.Tools.Creation.Constraints
{
    internal abstract class ConstraintCreationTool : TwoPointControlCreationTool
    {
        private readonly DirectionalConstraintProperties _properties;

        protected ConstraintCreationTool(IEditor editor) : base(editor)
        {
            // ControlType is read here during base construction, so a subclass must return it
            // without depending on its own constructor. The offset can be edited only in state
            // Subsequent, and every edit redraws the preview.
            _properties = new DirectionalConstraintProperties(editor, null, ControlType)
            {
                OffsetChangedAction = ModifyVisual,
                CanChangeOffsetFunction = () => State == ToolState.Subsequent
            };
        }

        protected override Type PointValidatorType { get { return typeof(ConstraintPointValidator); } }

        public override Type ElementType
        {
            get { return typeof(DirectionalConstraint); }
        }

        public override TwoPointControlProperties Properties
        {
            get { return _properties; }
        }


        public override global::Templates.Engine.Controls.Control GetControl()
        {
            return new DirectionalConstraint(Start.Id, End.Id, ControlType,
                Properties.VariableName, Properties.NativeValue, Properties.NativeOffset);
        }

        protected override RenderDescriptions MakeControlVisual()
        {
            // The vertical flag comes from ControlType, so it is true only for the vertical tool.
            return Presentation.Visuals.ControlVisualBuilder.BuildDirectionalConstraintRenderDescriptions(
                 PatternLocationTransform,
                 Properties.NativeOffset,
                 ControlType == ControlPositionerType.Vertical,
                 Start,
                 End,
                 Brush);
        }

        /// <summary>
        /// Directional constraints start with value 0.
        /// </summary>
        protected override double GetControlValue() => 0;
    }
}
