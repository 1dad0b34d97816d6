namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    /// <summary> The ui revision archive constants. </summary>
    public static class UiRevisionArchiveConstants
    {
        /// <summary> Gets the revisions archive entry name. </summary>
        public static readonly string RevisionsArchiveEntryName = "Revisions.xml";

        /// <summary> Gets the icons archive entry name. </summary>
        public static readonly string IconsArchiveEntryName = "Icons";
    }
}
