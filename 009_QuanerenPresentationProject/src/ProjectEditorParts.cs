/*
 * Holds three PART_-style string constants naming the view, canvas and overlay parts.
 */
namespace Quaneren.Presentation.Project
{
    public static class ProjectEditorParts
    {
        #region Constants

        public const string View = "PART_View";
        public const string Canvas = "PART_Canvas";
        public const string Overlay = "PART_Overlay";

        #endregion
    }
}
