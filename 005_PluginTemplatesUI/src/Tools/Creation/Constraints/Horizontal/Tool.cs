/*
 * Horizontal constraint tool, differing from the shared base only in its type, its name, and an
 * offset type of Vertical.
 */
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Creation.Constraints.Horizontal
{
    internal sealed class Tool : ConstraintCreationTool
    {
        public Tool(IEditor editor) : base(editor)
        {
        }

        protected override ControlPositionerType ControlType { get { return ControlPositionerType.Horizontal; } }

        /// <summary>
        /// The offset runs in the direction opposite to the constraint.
        /// </summary>
        protected override ControlPositionerType GetOffsetType()
        {
            return ControlPositionerType.Vertical;
        }

        public override string Name { get { return Resources.CreateHorizontalConstraint; } }
    }
}
