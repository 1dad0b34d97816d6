/*
 * Base for extender tools that create a control between two chosen template points. The point
 * picking and state flow come from the two-point base. This class supplies the properties object,
 * the preview visual, the resulting Extender and its initial value. Subclasses choose ControlType,
 * which is read in the constructor, so its override must not depend on state set in their own
 * constructors.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering.Elements;
using Plugin.Templates.UI.Presentation.Visuals;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Properties;
using Plugin.Templates.UI.Tools.Properties.Extenders;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Utilities;

namespace Plugin.Templates.UI.Tools.Creation.Extenders
{
	internal abstract class ExtenderCreationTool : TwoPointControlCreationTool
	{
        private readonly ExtenderProperties _properties;

        protected ExtenderCreationTool(IEditor editor) : base(editor)
		{
            // Changing the offset redraws the preview. The offset is editable only in the
            // Subsequent state, once both points are chosen.
            _properties = new ExtenderProperties(editor, null, ControlType)
            {
                OffsetChangedAction = ModifyVisual,
                CanChangeOffsetFunction = () => State == ToolState.Subsequent
            };
        }

        public override Control GetControl()
        {
            // The direction is derived from the point order and the axis, so swapping start and
            // end can change it.
            return new Extender(Start.Id, End.Id, ControlType, EngineUtilities.GetControlDirection(Start, End, ControlType), Properties.VariableName, Properties.NativeValue, Properties.NativeOffset, true);
        }

		protected override RenderDescriptions MakeControlVisual()
		{
			return ControlVisualBuilder.BuildExtenderRenderDescriptions(Editor.GetVisualDependencies(), Start, End, PatternLocationTransform, Canvas.Viewer.ScaleFactor, Brush, Properties.NativeOffset, ControlType, "");
		}

        public bool IsControlUndeterminedPathExtender => false;

        public override TwoPointControlProperties Properties => _properties;
        public override Type ElementType => typeof(Extender);
        protected override Type PointValidatorType => typeof(ExtenderPointValidator);

        /// <summary>
        /// The initial value is measured between the chosen points along the extender's axis, and
        /// straight from start to end for a distance extender, as the engine measures it (its
        /// ControlValueProvider is internal to Templates.Engine).
        /// </summary>
        protected sealed override double GetControlValue()
        {
            // With start (10,5) and end (40,25), horizontal gives 30, vertical gives 20, and
            // distance gives sqrt(900+400) ≈ 36.06. Any other control type throws.
            switch (ControlType)
            {
                case ControlPositionerType.Horizontal:
                    return Math.Abs(End.X - Start.X);
                case ControlPositionerType.Vertical:
                    return Math.Abs(End.Y - Start.Y);
                case ControlPositionerType.Distance:
                    return Start.DistanceTo(End);
                default:
                    throw new ArgumentOutOfRangeException(nameof(ControlType), ControlType, null);
            }
        }

        protected override void RequestFocus(object state)
        {
            _properties.Focus(state);
        }
    }
}
