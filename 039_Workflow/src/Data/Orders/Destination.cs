/*
 * Holds one named output location with its path and the list of files written there, and lets
 * callers find a file by order, product and material. Files are added from a material tree and
 * removed by file name, and the static element descriptors map the name, path and file list to
 * version 1 XML elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Serialization;
using Workflow.ProductPackaging;

namespace Workflow.Data.Orders
{
	[ Obfuscation ( Exclude = true ) ]
	public class Destination
	{
		#region Constructor
		
		/// <summary>
		/// Creates the file list that every instance relies on; Name and Path stay null here.
		/// </summary>
		public Destination()
		{
			_destinationFiles = new List<DestinationFile>();
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the file list exists before the name
		/// and path are copied.
		/// </summary>
		public Destination( PackageDestination destination ) : this()
		{
			Name = destination.Name;
			Path = destination.Path;
		}

		#endregion

		#region Properties

		public string Name
		{
			get;
			private set;
		}
		
		public string Path
		{
			get;
			private set;
		}

		private readonly List<DestinationFile> _destinationFiles;
		public List<DestinationFile> DestinationFiles => _destinationFiles;

		#endregion

		public bool HasFiles => _destinationFiles.Any( );

		#region Methods

		/// <summary>
		/// Returns the first file whose MaterialId matches, that holds some product with the order
		/// number, and that holds some product with the product id; the last two checks may pass on
		/// different products. Returns null when no file matches.
		/// </summary>
		public DestinationFile GetDestinationFile( string order, string productId, string materialId )
		{
			return _destinationFiles.FirstOrDefault( d => 
				d.MaterialId == materialId && 
				d.HasOrderId( order ) &&
				d.HasProductId( productId ) );
		}

		/// <summary>
		/// Uses the same predicate as GetDestinationFile, so the two must change together; true
		/// exactly when that method would return non-null.
		/// </summary>
		public bool HasDestinationFile( string order, string productId, string materialId )
		{
			return _destinationFiles.FirstOrDefault( d =>
				d.MaterialId == materialId &&
				d.HasOrderId( order ) &&
				d.HasProductId( productId ) ) != null;
		}

		/// <summary>
		/// Appends without checking for an existing file of the same name, so adding one tree twice
		/// gives two entries.
		/// </summary>
		public void AddFile( PackageMaterialTree materialTree )
		{
			//	create a new destination file
			DestinationFile file = new DestinationFile( materialTree );

			//	add the file to the list
			_destinationFiles.Add( file );
		}

		public void RemoveFile( PackageMaterialTree materialTree )
		{
			//	use the file name to find an existing file
			DestinationFile file = _destinationFiles.Find( d => d.FileName == materialTree.FileName );

			//	remove the file if found
			if ( file != null )
			{
				// Remove drops only the first file with this name; any duplicates added earlier
				// stay in the list.
				_destinationFiles.Remove( file );
			}
		}

		#endregion
		#region Data and Constants
		public static readonly AtomicElement<string> NameElement = new AtomicElement<string>(
			fieldName: "Name",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationXmlConstants.V0001.Name, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		public static readonly AtomicElement<string> PathElement = new AtomicElement<string>(
			fieldName: "Path",
			defaultValue: "",
			versions: new AtomicVersion<string>[]
			{
				new AtomicVersion<string>( 1, DestinationXmlConstants.V0001.Path, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs )
			} );

		/// <summary>
		/// fieldName names the private backing field, not the DestinationFiles property.
		/// </summary>
		public static readonly AtomicElement<List<DestinationFile>> DestinationElement = new AtomicElement<List<DestinationFile>>(
			fieldName: "_destinationFiles",
			defaultValue: new List<DestinationFile>(),
			versions: new AtomicVersion<List<DestinationFile>>[]
			{
				new AtomicVersion<List<DestinationFile>>( 1, DestinationXmlConstants.V0001.Files, DestinationFileXmlReader.BuildList, DestinationFileXmlBuilder.BuildList )
			} );

		#endregion
	}
}
