/*
 * Holds the PART_ names of the revolver editor's template parts, so code and templates share one
 * spelling for each part.
 */
namespace Plugin.Revolver.Editor
{
    internal static class RevolverEditorParts
    {
        public const string Viewport = "PART_Viewport";
        public const string DirectionalLight = "PART_DirectionalLight";
        public const string Camera = "PART_Camera";
        public const string Surfaces = "PART_Surfaces";
        public const string Axes = "PART_Axes";
        public const string View = "PART_View";
    }
}
