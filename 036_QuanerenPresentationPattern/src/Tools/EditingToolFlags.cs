namespace Quaneren.Presentation.Pattern.Tools
{
    using System;

    /// <summary>
    /// Bit flags stored in a ushort, so at most sixteen distinct flags fit; combine them with
    /// bitwise OR.
    /// </summary>
    [Flags]
    public enum EditingToolFlags : ushort
    {
        /// <summary>
        /// Does nothing special.
        /// </summary>
        None = 0,

        /// <summary>
        /// The tool will terminate as soon as it's done with whatever it means to do.
        /// </summary>
        AutomaticallyClosing = 1 << 0,

        /// <summary>
        /// Requests a change of panel content when the tool starts.
        /// </summary>
        ChangePanelContent  = 1 << 1,

        /// <summary>
        /// Like ChangePanelContent, but the panel shows this tool's own content; the two bits are
        /// separate and may both be set.
        /// </summary>
        ChangePanelContentToThis = 1 << 2,

        /// <summary>
        /// Ensures that no elements are selected when starting the tool.
        /// </summary>
        DeselectAllEntities = 1 << 3,

        /// <summary>
        /// Ensures that only selectable entities are selected when starting the tool.
        /// </summary>
        DeselectUnusableEntityTypes = 1 << 4,

        /// <summary>
        /// Makes it so the system doesn't pop up a selection assistant onto tools that directly work with element selections.
        /// </summary>
        SkipSelectionAssistantDetection = 1 << 5,

        /// <summary>
        /// Allows <see cref="Entity"/>s to be clicked and selected.
        /// </summary>
        AllowEntitySelection = 1 << 6,

        /// <summary>
        /// Dims non-selectable entity types when their selection is enabled.
        /// </summary>
        DimUnusableEntityTypes = 1 << 7
    }
}
