/*
 * Serves as the common base for enhancer property models. Its image and name lookups support only
 * the fillet enhancer, so any other control type makes ImageName throw. Subclasses such as
 * ArcFilletEnhancerProperties can replace the variable picker created here.
 */
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Tools.Variables;
using System;
using Templates.Engine.Controls;

namespace Plugin.Templates.UI.Tools.Properties.Enhancers
{
    internal abstract class EnhancerProperties : ControlProperties
    {
        #region Fields
        private VariablePicker _picker;
        #endregion
        #region Constructor/Factory Methods
        protected EnhancerProperties(IEditor editor, Control control, ControlPositionerType controlType)
            : base(editor, control, controlType)
        { }
        #endregion
        #region Properties
        /// <summary>
        /// The picker is built on first access and reused for the life of this object.
        /// </summary>
        public override VariablePicker VariablePicker => _picker ?? (_picker = new VariablePicker(Editor, this, false));
        #endregion
        public override string ImageName
        {
            get
            {
                // Fillet is the only case; every other ControlPositionerType throws
                // ArgumentOutOfRangeException.
                switch (ControlType)
                {
                    case ControlPositionerType.Fillet:
                        return "ArcFillet";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override string GetControlName()
        {
            return Plugin.Templates.UI.Properties.Resources.FilletEnhancer;
        }
    }
}
