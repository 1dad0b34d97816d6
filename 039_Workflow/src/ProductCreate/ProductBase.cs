/*
 * Holds the basic descriptive data of a product: name, id, type, tags, column configuration name
 * and last modified time. The name, id, type and column configuration can be set only by derived
 * classes, while Tags and LastModifiedTime are publicly writable.
 */
using System;
using Quaneren.Core.Serialization;
using Workflow.Data.Product;

namespace Workflow.ProductCreate
{
    /// <summary>
    /// Product basic data structure
    /// </summary>
    [AtomicInstance]
    public class ProductBase
    {
        /// <summary>
        /// Shared marker for a product with no recorded modification; every new instance starts
        /// with DateTime.MinValue until LastModifiedTime is set.
        /// </summary>
        public static readonly DateTime LastModifiedTimeDefault = DateTime.MinValue;

        /// <summary>
        /// Name of product
        /// </summary>
        private string _productName;

        /// <summary>
        /// Id of product
        /// </summary>
        private string _productId;

        /// <summary>
        /// Product type
        /// </summary>
        private ProductType _productType;

        /// <summary>
        /// Tags associated with product
        /// </summary>
        private string _tags;

        ///<summary>
        /// Columns Config associated with product
        /// </summary>
        private string _columnConfigurationName;

        public string ProductName
        {
            get { return _productName; }
            protected set { _productName = value; }
        }
        public string ProductId
        {
            get { return _productId; }
            protected set { _productId = value; }
        }
        public ProductType ProductType
        {
            get { return _productType; }
            protected set { _productType = value; }
        }

        /// <summary>
        /// Unlike the other descriptive properties, Tags has a public setter, so callers outside
        /// the class hierarchy can change a product's tags.
        /// </summary>
        public string Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public string ColumnConfigurationName
        {
            get { return _columnConfigurationName; }
            protected set { _columnConfigurationName = value; }
        }

        /// <summary>
        /// Starts at LastModifiedTimeDefault, so comparing against that field tells whether a time
        /// was ever assigned.
        /// </summary>
        private DateTime _lastModifiedTime = LastModifiedTimeDefault;

        public DateTime LastModifiedTime {
            get => _lastModifiedTime;
            set => _lastModifiedTime = value;
        }
    }
}
