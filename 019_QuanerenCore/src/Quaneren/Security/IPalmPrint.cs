namespace Quaneren.Security
{
    public interface IPalmPrint
    {
        /// <summary>
        /// Version and validation are single bytes, so each is limited to 0 to 255.
        /// </summary>
        byte PalmPrintVersion { get; }

        byte SystemValidation { get; }

        string ProductId { get; }

        /// <summary>
        /// Gets a copy of this instance and updates the Product Id to the passed value.
        /// </summary>
        /// <param name="productId">The new ProductId.</param>
        /// <returns>Returns a copy of this instance.</returns>
        IPalmPrint Clone(string productId);

        bool Any();

        /// <summary>
        /// minimumSimilarity sets how alike two prints must be to count as a match.
        /// </summary>
        bool Match(IPalmPrint palm, int minimumSimilarity);

        PalmPrintTypes.SubscriptionSupport SupportsSubscriptions { get; }

        /// <summary>
        /// ApplySystemInfo and GetSystemInfo form a pair for writing and reading system details on
        /// this print.
        /// </summary>
        void ApplySystemInfo(SystemInfo sysInfo);

        SystemInfo GetSystemInfo();
    }
}
