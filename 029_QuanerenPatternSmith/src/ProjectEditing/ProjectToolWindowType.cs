/*
 * Names two tool window kinds, each tagged with a matching Description text.
 */
using System.ComponentModel;

namespace Quaneren.PatternSmith.ProjectEditing
{
    public enum ProjectToolWindowType
    {
        [Description("Pattern")]
        Pattern,
        [Description("Toolbox")]
        Toolbox,
    }
}
