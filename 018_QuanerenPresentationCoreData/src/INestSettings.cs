namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Read-only nesting options used when placing copies.
    /// </summary>
    public interface INestSettings
    {
        /// <summary>
        /// Gets a value indicating whether special placement is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if special placement is enabled; otherwise, <c>false</c>.
        /// </value>
        bool EnableSpecialPlacement { get; }

        /// <summary>
        /// Gets the cut/copy restriction condition.
        /// </summary>
        /// <value>
        /// The cut/copy restriction condition.
        /// </value>
        CutCopyRestrictionCondition CutCopyRestrictionCondition { get; }

        /// <summary>
        /// Gets the conveyor nest length override.
        /// </summary>
        /// <value>
        /// The length of the conveyor nest length override.
        /// </value>
        double ConveyorNestLengthOverride { get; }

        /// <summary>
        /// Gets the nesting length.
        /// </summary>
        /// <value>
        /// The length of the nesting.
        /// </value>
        double NestingLength { get; }
    }
}
