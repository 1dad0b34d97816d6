namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Specifies the type of transform to place copies with.
    /// </summary>
    public enum TransformResultType
    {
        /// <summary>
        /// Use given transformResult
        /// </summary>
        Success,

        /// <summary>
        /// Use original transform
        /// </summary>
        Default
    }
}
