/*
 * Immutable summary of an import: the success flag, the built products, and the skipped-row
 * reasons ordered by ascending line number so they read in file order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Workflow.ProductCreate.Import
{
    public class ProductImportResult
    {
        public ProductImportResult(bool success, IReadOnlyList<Product> products, IEnumerable<SkippedProductReason> skippedProducts)
        {
            Success = success;
            Products = products;
            SkippedProducts = skippedProducts.OrderBy(r => r.LineNumber).ToList();
        }

        /// <summary>
        /// Each read builds a new failed result with empty lists.
        /// </summary>
        public static ProductImportResult Failed => new ProductImportResult(false, new List<Product>(), new List<SkippedProductReason>());

        public bool Success { get; }
        public IReadOnlyList<Product> Products { get; }
        public IReadOnlyList<SkippedProductReason> SkippedProducts { get; }
    }
}
