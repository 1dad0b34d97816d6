using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Workflow.Data.Product;
using Workflow.ProductCreate.Caching;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// A saved product as the product list and the cache show it: its ids, type, tags and the time
    /// its file was last written.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class ProductUiContainer : ProductBase
    {
        public IReadOnlyList<string> TagList => string.IsNullOrWhiteSpace(Tags)
            ? new List<string>()
            : Tags.Split(',').ToList();

        /// <summary>
        /// A product passes when it carries every one of the given tags.
        /// </summary>
        public bool PassesFilter(IEnumerable<string> tags)
        {
            return tags.All(t => TagList.Contains(t));
        }

        /// <summary>
        /// Null when the file holds no product.
        /// </summary>
        public static ProductUiContainer Load(string fileName)
        {
            var product = WorkflowProduct.Load(fileName);
            if (product == null)
            {
                return null;
            }

            return new ProductUiContainer
            {
                ProductName = product.ProductName,
                ProductId = product.ProductId,
                ProductType = product.ProductType,
                Tags = product.Tags,
                ColumnConfigurationName = product.ColumnConfigurationName,
                LastModifiedTime = File.GetLastWriteTime(fileName),
            };
        }

        public static ProductUiContainer FromCachedProduct(CachedProduct product)
        {
            return new ProductUiContainer
            {
                ProductName = product.ProductName,
                ProductId = product.ProductId,
                ProductType = product.ProductType,
                Tags = product.Tags,
                ColumnConfigurationName = product.ColumnConfigurationName,
                LastModifiedTime = product.LastModifiedTime,
            };
        }
    }
}
