/*
 * Rebuilds a product cache from XML, mirroring the builder: the root is dispatched by version to a
 * version-1 method that reads the cache's serialized elements, and the container dictionary is
 * rebuilt from its child elements, each read as a CachedProduct and turned back into a container.
 * Builder tables are keyed by version number and hold version 1 only.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

// ReSharper disable RedundantTypeArgumentsOfMethod

namespace Workflow.ProductCreate.Caching
{
	public static class ProductCacheXmlReader
	{
		#region Serialization

		private static readonly AtomicObjectBuilderDictionary<ProductCache> _builders
			= new AtomicObjectBuilderDictionary<ProductCache>( GetBuilders() );

		private static Dictionary<int, AtomicObjectBuilderMethod<ProductCache>> GetBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<ProductCache>>
			{
				{ 1, Build0001 },
			};
		}

		private static readonly AtomicObjectBuilderDictionary<CachedProduct> _cachedProductBuilders
			= new AtomicObjectBuilderDictionary<CachedProduct>( GetCachedProductBuilders() );

		private static Dictionary<int, AtomicObjectBuilderMethod<CachedProduct>> GetCachedProductBuilders()
		{
			return new Dictionary<int, AtomicObjectBuilderMethod<CachedProduct>>
			{
				{ 1, CachedProductBuild0001 },
			};
		}

		public static ProductCache BuildObject( XElement element, int version, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( _builders, element, version, errorRecord );
		}

		/// <summary>
		/// Used for each child of the Cache element, with the version passed down from the
		/// dictionary read.
		/// </summary>
		private static CachedProduct BuildCacheObject( XElement element, int version, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject( _cachedProductBuilders, element, version, errorRecord );
		}

		/// <summary>
		/// Children for which BuildCacheObject returns null are skipped; the rest are keyed by
		/// ProductId, and two children with the same id make ToDictionary throw.
		/// </summary>
		public static Dictionary<string, ProductUiContainer> ReadAsDictionary
			(
				XElement                                 element,
				int                                      version,
				Func<Dictionary<string, ProductUiContainer>> defaultValueFunction,
				AtomicErrorRecord                        errorRecord
			)
		{
			// For a Cache element with three children where one builds as null, the result holds
			// two containers.
			return ( from p in element.Elements().Select( e => BuildCacheObject( e, version, errorRecord ) )
			         where p != null
			         select p ).ToDictionary
				( p => p.ProductId, ProductUiContainer.FromCachedProduct );
		}

		public static ConcurrentDictionary<string, ProductUiContainer> ReadAsConcurrentDictionary
			(
				XElement                               element,
				int                                    version,
				Func<ConcurrentDictionary<string, ProductUiContainer>> defaultValueFunction,
				AtomicErrorRecord                      errorRecord
			)
		{
			// Copies the plain dictionary into a concurrent one, the type the cache's _products
			// field holds.
			return new ConcurrentDictionary<string, ProductUiContainer>
				( ReadAsDictionary( element, version, null, errorRecord ) );
		}

		private static CachedProduct CachedProductBuild0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<CachedProduct>( element, 1, errorRecord );
		}

		private static ProductCache Build0001( XElement element, AtomicErrorRecord errorRecord )
		{
			return AtomicReader.BuildObject<ProductCache>( element, 1, errorRecord );
		}

		#endregion Serialization
	}
}
