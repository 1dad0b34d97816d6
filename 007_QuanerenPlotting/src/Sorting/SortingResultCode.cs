namespace Quaneren.Plotting.Sorting
{
    /// <summary>
    /// This enum contains entries for every failure mode made by the Sorting code (excluding exceptions).
    /// </summary>
    public enum SortingResultCode
    {
        /// <summary>
        /// The operation has succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// The given PriorityList is empty.
        /// </summary>
        EmptyPriorityList,

        /// <summary>
        /// The priority list could not be sorted due to incompatibility of tools.
        /// </summary>
        IncompatibleTools,

        /// <summary>
        /// The PriorityListType is not supported by the sorting system.
        /// </summary>
        UnrecognizedPriorityListType,

        /// <summary>
        /// The program has nested things outside the job bounds and wants us to sort them.
        /// </summary>
        PatternsNestedOutOfBounds,

        /// <summary>
        /// The sorting operation used does not sort the priorityList type. 
        /// (e.g. Entity.Sort is called on a PatternGroup)
        /// </summary>
        IncorrectSorterChosen,

        /// <summary>
        /// The frame cutoff places is too close to the back end of the nest.
        /// </summary>
        FrameLengthTooShort,

        /// <summary>
        /// An error occured inside sorting.
        /// This should never happen and it indicates a bug.
        /// </summary>
        InternalError
    }
}
