/*
 * Serializable snapshot of a product's descriptive fields: the cache builder flattens each product
 * container into one of these before writing it, and the static element definitions describe how
 * each field maps to XML for format version 1. The six elements match the six properties copied
 * from the container, each with a default-value function.
 */
using System;
using Quaneren.Core.Serialization;
using Workflow.Data.Product;

namespace Workflow.ProductCreate.Caching
{
	[AtomicInstance]
	public class CachedProduct : ProductBase
	{
		#region Instance Methods

		/// <summary>
		/// Copies the six properties straight across with no checks, so a null container throws
		/// when its first property is read.
		/// </summary>
		public static CachedProduct FromProductContainer( ProductUiContainer product )
		{
			return new CachedProduct
			       {
				       ProductName = product.ProductName,
				       ProductId = product.ProductId,
				       ProductType = product.ProductType,
				       Tags = product.Tags,
				       ColumnConfigurationName = product.ColumnConfigurationName,
				       LastModifiedTime = product.LastModifiedTime,
			       };
		}

		#endregion Instance Methods

		#region Serialization

		/// <summary>
		/// Each element gives a name, a function yielding the default, and one version-1 entry with
		/// the XML name plus the read and build functions; strings default to empty.
		/// </summary>
		public static readonly AtomicElement<string> ProductNameElement
			= new AtomicElement<string>
				  (
				   "_productName",
				   () => "",
				   new AtomicVersion<string>
					   (
					    1,
					    WorkflowProductXmlConstants.V0001.Name,
					    AtomicReader.ReadAsString,
					    AtomicBuilder.BuildAsIs
					   )
				  );
		public static readonly AtomicElement<string> ProductIdElement
			= new AtomicElement<string>
				  (
				   "_productId",
				   () => "",
				   new AtomicVersion<string>
					   (
					    1,
					    WorkflowProductXmlConstants.V0001.Id,
					    AtomicReader.ReadAsString,
					    AtomicBuilder.BuildAsIs
					   )
				  );
		/// <summary>
		/// Read through the enum reader; defaults to PatternBased.
		/// </summary>
		public static readonly AtomicElement<ProductType> ProductTypeElement
			= new AtomicElement<ProductType>
				  (
				   "_productType",
				   () => ProductType.PatternBased,
				   new AtomicVersion<ProductType>
					   (
					    1,
					    WorkflowProductXmlConstants.V0001.ProductType,
					    AtomicReader.ReadAsEnum<ProductType>,
					    AtomicBuilder.BuildAsIs
					   )
				  );
		public static readonly AtomicElement<string> TagsElement
			= new AtomicElement<string>
				  (
				   "_tags",
				   () => "",
				   new AtomicVersion<string>
					   (
					    1,
					    WorkflowProductXmlConstants.V0001.Tags,
					    AtomicReader.ReadAsString,
					    AtomicBuilder.BuildAsIs
					   )
				  );
		public static readonly AtomicElement<string> ColumnConfigurationNameElement
			= new AtomicElement<string>
				  (
				   "_columnConfigurationName",
				   () => "",
				   new AtomicVersion<string>
					   (
					    1,
					    WorkflowProductXmlConstants.V0001.ColumnConfigurationName,
					    AtomicReader.ReadAsString,
					    AtomicBuilder.BuildAsIs
					   )
				  );
		/// <summary>
		/// Unlike the other elements, its XML name comes from the cache constants rather than the
		/// product constants, and its default is LastModifiedTimeDefault.
		/// </summary>
		public static readonly AtomicElement<DateTime> LastModifiedTimeElement
			= new AtomicElement<DateTime>
				  (
				   "_lastModifiedTime",
				   () => LastModifiedTimeDefault,
				   new AtomicVersion<DateTime>
					   (
					    1,
					    ProductCacheXmlConstants.V0001.ModifiedTime,
					    AtomicReader.ReadAsDateTime,
					    AtomicBuilder.BuildAsIs
					   )
				  );

		#endregion Serialization
	}
}
