namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Value types of flash parameters.
    /// </summary>
    internal enum FlashParameterType
    {
        /// <summary>
        /// Says whether a flash parameter is handled as an integer or as a floating-point value.
        /// </summary>
        Integer = 0,

        Float
    }
}
