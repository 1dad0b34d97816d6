/*
 * Holds product containers keyed by product id, plus full workflow products loaded from product
 * files on demand, and saves the containers to one XML file. One shared instance sits in _default:
 * Default loads it lazily, LoadCacheWithNullOnFailure may leave it null, and Create rebuilds it
 * from a list and saves it. Changing the containers marks the cache dirty, and Save writes only a
 * dirty shared instance. Only the container dictionary has a serialization element.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Serialization;
using Workflow.Composition;
using Workflow.Data.Product;
using Workflow.Utilities;

namespace Workflow.ProductCreate.Caching
{
	[AtomicInstance]
	public class ProductCache
	{
		#region Private/Internal Fields

		/// <summary>
		/// Each cache starts out with its own empty dictionary.
		/// </summary>
		private readonly ConcurrentDictionary<string, ProductUiContainer> _products = new ConcurrentDictionary<string, ProductUiContainer>();

		private readonly Dictionary<string, WorkflowProduct> _workflowProducts = new Dictionary<string, WorkflowProduct>();

		#endregion Private/Internal Fields

		#region Instance Methods

		/// <summary>
		/// If Load returns null nothing is stored, so a later call for the same id reads the file
		/// again.
		/// </summary>
		public WorkflowProduct GetProduct( string productId )
		{
			if( _workflowProducts.TryGetValue( productId, out var product ) == false )
			{
				product = WorkflowProduct.Load( ProjectUtilities.GetProductPath( productId ) );

				if( product != null ) _workflowProducts.Add( productId, product );
			}

			return product;
		}

		public ProductUiContainer GetProductContainer( string productId )
		{
			_products.TryGetValue( productId, out var product );

			return product;
		}

		/// <summary>
		/// The non-short-circuit | makes both removals run; only a container removal marks the
		/// cache dirty, since only containers are saved.
		/// </summary>
		public bool Remove( ProductUiContainer product )
		{
			var removed = _products.TryRemove( product.ProductId, out _ );

			if( removed ) IsCacheDirty = true;

			return removed | _workflowProducts.Remove( product.ProductId );
		}

		/// <summary>
		/// Marks dirty even when TryAdd refuses an id that is already present, which leaves the
		/// existing container in place.
		/// </summary>
		public void Add( ProductUiContainer product )
		{
			IsCacheDirty = true;

			_products.TryAdd( product.ProductId, product );
		}

		/// <summary>
		/// Returns whether anything was removed; the new container is added even if the old one was
		/// absent, and when both share an id the removal comes first so TryAdd can store the new
		/// one.
		/// </summary>
		public bool Replace( ProductUiContainer oldProduct, ProductUiContainer newProduct )
		{
			IsCacheDirty = true;

			var removedProduct = Remove( oldProduct );

			Add( newProduct );

			return removedProduct;
		}

		public bool Contains( ProductUiContainer product ) { return Contains( product.ProductId ); }

		public bool Contains( string productId ) { return _products.ContainsKey( productId ); }

		#endregion Instance Methods

		#region Static Methods

		public static void Create( IEnumerable<ProductUiContainer> products )
		{
			_default = null;

			var cache = new ProductCache();

			foreach( var product in products ) cache.Add( product );

			// Add already sets this, but with an empty list Add never runs and Save would
			// otherwise skip the write.
			cache.IsCacheDirty = true;

			_default = cache;

			Save();
		}

		public static ProductCache Load( string fileName, bool nullOnFailure = false )
		{
			// A missing file is not an error: the caller gets null or an empty cache and nothing
			// is logged.
			if( File.Exists( fileName ) == false ) return nullOnFailure ? (ProductCache)null : new ProductCache();

			var cache = (ProductCache)null;
			var errorRecord = new AtomicErrorRecord();

			try
			{
				var document = XDocument.Load( fileName );

				if( document.Root == null )
				{
					errorRecord.Add( "Missing root element on product cache." );
					// Unusable files are deleted, so the next load takes the missing-file path.
					FileUtilities.DeleteFile( fileName );
				}
				else
				{
					var versionAttribute = document.Root.Attribute( ProductCacheXmlConstants.Version );

					if( versionAttribute == null )
					{
						errorRecord.Add( "Missing version attribute on product cache." );
						FileUtilities.DeleteFile( fileName );
					}
					else
					{
						var version = AtomicReader.ReadAsInteger
							(
							 versionAttribute.Value,
							 () => ProductCacheXmlConstants.CurrentVersion,
							 errorRecord
							);

						cache = ProductCacheXmlReader.BuildObject( document.Root, version, errorRecord );
					}
				}
			}
			catch( Exception e )
			{
				errorRecord.Add( $"Exception while reading product cache: {e}" );
				FileUtilities.DeleteFile( fileName );

				cache = null;
			}

			errorRecord.WriteToFile
				(
				 ApplicationContainer.DefaultAtomicErrorLogFileLocation,
				 ApplicationContainer.Help.AboutProduct.Version
				);

			// Without nullOnFailure the caller always gets a cache, an empty one if reading
			// failed.
			if( cache == null && nullOnFailure == false ) cache = new ProductCache();

			if( cache != null ) cache.IsCacheDirty = false;

			return cache;
		}

		public static bool LoadCacheWithNullOnFailure()
		{
			_default = Load( ApplicationContainer.ProductCachePath, true );

			return _default != null;
		}

		public static void Save()
		{
			// Write failures are logged and swallowed; the dirty flag stays set, so a later Save
			// tries again.
			try
			{
				if( _default != null && _default.IsCacheDirty )
				{
					var element = ProductCacheXmlBuilder.BuildElement
						(
						 ProductCacheXmlConstants.Root,
						 _default,
						 ProductCacheXmlConstants.CurrentVersion
						);

					var xdoc = new XDocument( element );

					xdoc.Save( ApplicationContainer.ProductCachePath );

					_default.IsCacheDirty = false;
				}
			}
			catch( Exception e ) { Logger.LogException( e ); }
		}

		#endregion Static Methods

		#region Static Properties

		/// <summary>
		/// Load here never returns null, so the first read always leaves a cache in place.
		/// </summary>
		public static ProductCache Default => _default ?? ( _default = Load( ApplicationContainer.ProductCachePath ) );
		public static bool IsCacheLoaded => _default != null;
		/// <summary>
		/// True only when nothing is loaded and no cache file exists.
		/// </summary>
		public static bool NoCacheAvailable => _default == null && File.Exists( ApplicationContainer.ProductCachePath ) == false;

		#endregion Static Properties

		#region Instance Properties

		public ICollection<ProductUiContainer> Products => _products.Values;
		public bool IsCacheDirty;

		#endregion Instance Properties

		#region Serialization

		/// <summary>
		/// One shared instance is used as the serialization default.
		/// </summary>
		private static readonly ConcurrentDictionary<string, ProductUiContainer> ProductDefault = new ConcurrentDictionary<string, ProductUiContainer>();

		public static readonly AtomicElement<ConcurrentDictionary<string, ProductUiContainer>> PropertiesElement
			= new AtomicElement<ConcurrentDictionary<string, ProductUiContainer>>
				  (
				   "_products",
				   ProductDefault,
				   new AtomicVersion<ConcurrentDictionary<string, ProductUiContainer>>
					   (
					    1,
					    ProductCacheXmlConstants.V0001.Cache,
					    ProductCacheXmlReader.ReadAsConcurrentDictionary,
					    ProductCacheXmlBuilder.BuildDictionary
					   )
				  );
		private static          ProductCache                                           _default;

		#endregion Serialization
	}
}
