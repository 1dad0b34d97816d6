/*
 * Defines six fill-color choices, each tagged with a Description attribute text that can be read
 * by reflection.
 */
using System.ComponentModel;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public enum FillColorUseOption
    {
        /// <summary>
        /// The description text here differs from the member name, as it also does for Custom.
        /// </summary>
        [Description("NoneTransparent")]
        None,
        [Description("Mixed")]
        Mixed,
        [Description("CustomColor")]
        Custom,
        [Description("CurrentMaterial")]
        CurrentMaterial,
        [Description("Grade")]
        Grade,
        [Description("Group")]
        Group
    }
}
