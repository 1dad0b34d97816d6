namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Three editor view sources; ActiveView, as value zero, is the default.
    /// </summary>
    public enum EditorViewSource
    {
        ActiveView,
        ProjectEditor,
        NestEditor
    }
}
