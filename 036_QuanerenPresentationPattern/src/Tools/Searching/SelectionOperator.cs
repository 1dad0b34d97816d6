namespace Quaneren.Presentation.Pattern.Tools.Searching
{
    using System.ComponentModel;

    /// <summary>
    /// Represents different selection options for finding/selecting elements in a given file.
    /// </summary>
    public enum SelectionOperator
    {
        /// <summary>
        /// Selects only elements that satisfy both the tool and the element type given.
        /// </summary>
        [Description(nameof(Properties.Resources.ToolAndElementType))]
        ToolAndEntityType,

        /// <summary>
        /// Selects elements that satisfy either the tool or the element type given, but not necessarily both.
        /// </summary>
        [Description(nameof(Properties.Resources.ToolOrElementType))]
        ToolOrEntityType
    }
}
