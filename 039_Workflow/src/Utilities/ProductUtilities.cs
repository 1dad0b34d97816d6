/*
 * Validation for new products: an id needs at least three characters and must not already name a
 * .wprod file in the configured product folder, and a name needs at least three characters.
 */
namespace Workflow.Utilities {
    using System.IO;
    using Data.Configuration;

    public static class ProductUtilities {
        public const int MinimumProductIdLength = 3;
        public const int MinimumProductNameLength = 3;

        public static bool IsProductIdValid(string productId, Config config) {
            if (productId == null || productId.Length < MinimumProductIdLength) {
                return false;
            }

            string path = Path.Combine(config.ProductIdPath, productId + ".wprod");
            return !File.Exists(path);
        }

        public static bool IsProductNameValid(string productName) {
            return !string.IsNullOrEmpty(productName) && !(productName.Length < MinimumProductNameLength);
        }
    }
}
