namespace Quaneren.Conversion
{
    /// <summary>
    /// Holds a single shared identity object used as a key for cache invalidation.
    /// </summary>
    internal static class DataValidityKeys
    {
        /// <summary>
        /// Invalidates when any part of the project that affects export data changes.
        /// </summary>
        public static readonly object ExportDataValidityKey = new object();
    }
}
