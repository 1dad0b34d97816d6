using Quaneren.Common.Localization;
using Quaneren.Presentation.Core;
using ResX = Quaneren.PatternSmith.Common.Localization.Resource.EditorTabResource;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// These are the editing contexts. The first is the default value, 0.
    /// </summary>
    public enum EditingMode
    {
        ProjectEditing,
        UsingExternalEditor,
        PrintedGraphics
    }
}
