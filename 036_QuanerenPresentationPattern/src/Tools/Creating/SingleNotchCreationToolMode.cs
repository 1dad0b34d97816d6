namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    using System.ComponentModel;

    /// <summary>
    /// Acts a switch to specify whether to place notches interactively next to the content box or via manual input like in CS4.
    /// </summary>
    public enum SingleNotchCreationToolMode
    {
        /// <summary>
        /// Intended to be placed interactively, next to the content box.
        /// </summary>
        [Description(nameof(Properties.Resources.FreeHandEntryDescription))]
        FreeHand,

        /// <summary>
        /// Intended to be placed by manu input.
        /// </summary>
        [Description(nameof(Properties.Resources.ManualEntryDescription))]
        ManualEntry
    }
}
