using Quaneren.Presentation.Core;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// Three editing modes; ProjectEditing, as value zero, is the default value.
    /// </summary>
    public enum EditingMode
    {
        ProjectEditing,
        UsingExternalEditor,
        PrintedGraphics
    }
}
