namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Defines actions in which newly added items are selected or not.
    /// </summary>
    public enum NewItemSelectionAction
    {
        /// <summary>
        /// Select the newly added items (inconsistent with other selected items).
        /// </summary>
        SelectNew,
        /// <summary>
        /// Select the newly added items and deselect existing selected items (consistent with other selected items).
        /// </summary>
        SelectOnlyNew,
        /// <summary>
        /// Neither select nor deselect new items or existing items (consistent with other selected items).
        /// </summary>
        DoNothing,
    }
}
