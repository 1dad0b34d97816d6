/*
 * Records one file written for a material: when it was created, its file name, the material id and
 * name, and one product entry for each tree obtained by uncompressing the source material tree.
 * Its product membership checks feed the lookups in Destination, and the static element
 * descriptors map each value to a version 1 XML element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Serialization;
using Workflow.ProductPackaging;

namespace Workflow.Data.Orders
{
	[ Obfuscation ( Exclude = true ) ]
	public class DestinationFile
	{
		#region Constructors

		/// <summary>
		/// Stamps the local current time as text in the current culture's general "G" pattern, so
		/// the stored string depends on the machine's culture settings; also creates the product
		/// list.
		/// </summary>
		public DestinationFile()
		{
			Date = DateTime.Now.ToString( "G" );
			_destinationProducts = new List<DestinationProduct>();
		}

		/// <summary>
		/// Calls the parameterless constructor first so Date is stamped and the product list exists
		/// before any product is added.
		/// </summary>
		public DestinationFile( PackageMaterialTree materialTree ) : this()
		{
			FileName = materialTree.FileName;
			MaterialId = materialTree.MaterialId;
			MaterialName = materialTree.MaterialName;

			//	this is the final (uncompressed) file list
			List<PackageMaterialTree> cleanTrees = materialTree.UncompressMaterialTrees( );

			//	add a destination product for each tree in the list...
			foreach ( PackageMaterialTree cleanTree in cleanTrees )
			{
				// One product per uncompressed tree, in the order returned; an empty list leaves
				// the file with no products, and HasProductId and HasOrderId then return false for
				// any input.
				DestinationProduct destinationProduct = new DestinationProduct( cleanTree );
				_destinationProducts.Add( destinationProduct );
			}
		}


		#endregion

		#region Properties
		
		public string Date
		{
			get;
			private set;
		}

		public string FileName
		{
			get;
			private set;
		}

		public string MaterialId
		{
			get;
			private set;
		}

		public string MaterialName
		{
			get;
			private set;
		}

		private readonly List<DestinationProduct> _destinationProducts;
		public List<DestinationProduct> DestinationProducts => _destinationProducts;

		#endregion
		
		#region Methods

		/// <summary>
		/// Compares with string ==, an ordinal, case-sensitive match; a null argument matches a
		/// product whose ProductId is null.
		/// </summary>
		public bool HasProductId( string productId )
		{
			return _destinationProducts.FirstOrDefault( p => p.ProductId == productId ) != null;
		}
		
		/// <summary>
		/// Matches OrderNumber on the products, not on the file, so a file answers true for the
		/// order of any one of its products.
		/// </summary>
		public bool HasOrderId( string orderId )
		{
			return _destinationProducts.FirstOrDefault( o => o.OrderNumber == orderId ) != null;
		}

		#endregion
		#region Data and Constants
		/// <summary>
		/// Written under the CreationTime element name while the property is called Date.
		/// </summary>
		public static readonly AtomicElement<string> DateElement = new AtomicElement<string>(
			fieldName: "Date",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationFileXmlConstants.V0001.CreationTime, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		public static readonly AtomicElement<string> FileElement = new AtomicElement<string>(
			fieldName: "FileName",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationFileXmlConstants.V0001.FileName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		public static readonly AtomicElement<string> MaterialIdElement = new AtomicElement<string>(
			fieldName: "MaterialId",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationFileXmlConstants.V0001.MaterialId, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		public static readonly AtomicElement<string> MaterialNameElement = new AtomicElement<string>(
			fieldName: "MaterialName",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationFileXmlConstants.V0001.MaterialName, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		/// <summary>
		/// fieldName points at the private list field rather than the DestinationProducts property.
		/// </summary>
		public static readonly AtomicElement<List<DestinationProduct>> ProductsElement = new AtomicElement<List<DestinationProduct>>(
			fieldName: "_destinationProducts",
			defaultValue: new List<DestinationProduct>(),
			versions: new AtomicVersion<List<DestinationProduct>>[]
			{
				new AtomicVersion<List<DestinationProduct>>( 1, DestinationFileXmlConstants.V0001.Products, DestinationProductXmlReader.BuildList, DestinationProductXmlBuilder.BuildList )
			} );

		#endregion
	}
}
