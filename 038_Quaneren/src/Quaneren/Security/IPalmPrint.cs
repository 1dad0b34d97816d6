using System;

using PalmPrintTypes = Quaneren.Security.PalmPrintTypes;

namespace Quaneren.Security
{
    /// <summary>
    /// Defines functionality and properties used to work with a palm print.
    /// </summary>
    public interface IPalmPrint
    {
        /// <summary>
        /// Gets the version of the palm print.
        /// </summary>
        byte PalmPrintVersion
        {
            // Read-only here, so callers of the interface cannot change the version; only an
            // implementation sets it.
            get;
        }

        /// <summary>
        /// Gets the version of the system validation.
        /// </summary>
        byte SystemValidation
        {
            // Kept apart from PalmPrintVersion because the system validation version is reported
            // as its own byte.
            get;
        }

        /// <summary>
        /// Gets the product ID associated with the palm print.
        /// </summary>
        string ProductId
        {
            // Clone takes a product ID, so a clone can carry a different product ID from its
            // source.
            get;
        }

        /// <summary>
        /// Clones the <see cref="IPalmPrint"/> object.
        /// </summary>
        /// <param name="productId">Product ID to associate with the clone.</param>
        /// <returns>Clone of the object.</returns>
        IPalmPrint Clone(string productId);

        /// <summary>
        /// Checks to see if the <see cref="IPalmPrint"/> object has any palm print data.
        /// </summary>
        /// <returns><c>true</c> if there is any palm print data.</returns>
        bool Any();

        /// <summary>
        /// Checks to see if this IPalmPrint object matches the parameter object provided.
        /// </summary>
        /// <param name="palm">Other palm print to match to.</param>
        /// <param name="minimumSimilarity">Percent of similarity for a match to occur. Range is 25% to 100%.</param>
        /// <returns><c>true</c> if this object matches the supplied object.</returns>
        bool Match(IPalmPrint palm, int minimumSimilarity);

        /// <summary>
        /// Defines what subscription types the palm print supports.
        /// </summary>
        PalmPrintTypes.SubscriptionSupport SupportsSubscriptions
        {
            // Read-only; callers check this before relying on subscription support.
            get;
        }

        /// <summary>
        /// Loads the system info into the palm print.
        /// </summary>
        /// <param name="sysInfo">System information to load.</param>
        void ApplySystemInfo(SystemInfo sysInfo);

        /// <summary>
        /// Gets the system info in the palm print.
        /// </summary>
        /// <returns>The system info.</returns>
        SystemInfo GetSystemInfo();
    }
}
