/*
 * Turns a product cache into XML: the root element carries a Version attribute and the property
 * elements built for that version, and the container dictionary becomes one child element per
 * product, each written as a CachedProduct with its own Version attribute. Builders are looked up
 * by version number in per-type tables that hold version 1 only.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

// ReSharper disable RedundantTypeArgumentsOfMethod

namespace Workflow.ProductCreate.Caching
{
	public static class ProductCacheXmlBuilder
	{
		#region Serialization

		private static readonly AtomicElementBuilderDictionary<ProductCache> _builders
			= new AtomicElementBuilderDictionary<ProductCache>( GetBuilders() );

		private static Dictionary<int, AtomicElementBuilderMethod<ProductCache>> GetBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<ProductCache>>
			{
				{ 1, Build0001 },
			};
		}

		private static readonly AtomicElementBuilderDictionary<CachedProduct> _cachedProductBuilders
			= new AtomicElementBuilderDictionary<CachedProduct>( GetCachedProductBuilders() );

		private static Dictionary<int, AtomicElementBuilderMethod<CachedProduct>> GetCachedProductBuilders()
		{
			return new Dictionary<int, AtomicElementBuilderMethod<CachedProduct>>
			{
				{ 1, CachedProductBuild0001 },
			};
		}

		public static XElement BuildElement( XName name, ProductCache data, int version )
		{
			// A version with no registered builder falls back to the last table entry, and the
			// attribute records the version actually used; for example a request for version 2
			// writes version 1.
			var v = _builders.ContainsKey( version ) ? version : _builders.Last().Key;
			var versionAttribute = new XAttribute( ProductCacheXmlConstants.Version, v );
			var builderMethod = _builders[ v ];

			return new XElement( name, versionAttribute, builderMethod( data ) );
		}

		private static XElement BuildElement( XName name, CachedProduct data, int version )
		{
			var v = _cachedProductBuilders.ContainsKey( version )
				        ? version
				        : _cachedProductBuilders.Last().Key;

			var versionAttribute = new XAttribute( ProductCacheXmlConstants.Version, v );
			var builderMethod = _cachedProductBuilders[ v ];

			return new XElement( name, versionAttribute, builderMethod( data ) );
		}

		private static IEnumerable<XElement> Build0001( ProductCache data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}

		private static IEnumerable<XElement> CachedProductBuild0001( CachedProduct data )
		{
			return AtomicBuilder.BuildPropertyElements( data, 1 );
		}

		/// <summary>
		/// Each child is named after the container's runtime type name and carries only the fields
		/// CachedProduct copies; the dictionary keys are not written, so on reading the ids come
		/// back from the ProductId field.
		/// </summary>
		public static XElement BuildDictionary
			( XName name, Dictionary<string, ProductUiContainer> data, int version )
		{
			return new XElement
				(
				 name,
				 from p in data.Values
				 select BuildElement( p.GetType().Name, CachedProduct.FromProductContainer( p ), version )
				);
		}

		/// <summary>
		/// Same output as the overload above, for the concurrent dictionary the cache actually
		/// holds.
		/// </summary>
		public static XElement BuildDictionary
			( XName name, ConcurrentDictionary<string, ProductUiContainer> data, int version )
		{
			return new XElement
				(
				 name,
				 from p in data.Values
				 select BuildElement( p.GetType().Name, CachedProduct.FromProductContainer( p ), version )
				);
		}

		#endregion Serialization
	}

	public static class ProductCacheXmlConstants
	{
		#region Serialization

		public static readonly XName Root        = XName.Get( "Product" );
		public static readonly XName Version     = XName.Get( "Version" );

		/// <summary>
		/// Passed by Save, and used as the fallback when a file's version attribute is read.
		/// </summary>
		public static readonly int   CurrentVersion = 1;

		public static class V0001
		{
			public static readonly XName Cache        = XName.Get( "Cache" );
			public static readonly XName ModifiedTime = XName.Get( "ModifiedTime" );
		}

		#endregion Serialization
	}
}
