namespace Plugin.Templates.UI.TemplateEditing
{
    /// <summary>
    /// Standard control template part names for <see cref="TemplateEditor"/>.
    /// </summary>
    internal class TemplatesEditorParts
    {
        /// <summary>
        /// The names follow the WPF PART_ convention for template parts the control looks up by
        /// name, so they must match the x:Name values in the control template exactly.
        /// </summary>
        public const string View = "PART_View";
        public const string Canvas = "PART_Canvas";
        public const string Overlay = "PART_Overlay";
    }
}
