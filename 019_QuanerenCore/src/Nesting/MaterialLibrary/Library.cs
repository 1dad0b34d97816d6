using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Quaneren.Core.Nesting.MaterialLibrary.TaskStates;
using Quaneren.Core.Exceptions;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Nesting.Materials.Patterns;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	/// <summary>
	/// This is the binary representation of nesting material library files, which are
	/// of the form *.library.
	/// </summary>
	[DataContract( Name = "Library", Namespace = NestingXMLNamespaces.MATERIAL_LIBRARY )]
	[Obfuscation( Exclude = true )]
	public class Library
	{
		#region Mementos
		
		public const string MaterialCollectionRootNamespace = "MaterialTemplates";
		
		#endregion Mementos

		#region Constructors

		/// <summary>
		/// Construct a new instance of Library with the default root group.
		/// </summary>
		public Library()
			: this( GetDefaultRootGroup() )
		{
		}


		/// <summary>
		/// Construct a new instance of Library with the given root value.
		/// </summary>
		/// <param name="rootGroup">Root of library group tree.</param>
		public Library( MaterialGroup rootGroup )
		{
			this._root = rootGroup;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Get a serializer that can be used to serialize library objects.
		/// </summary>
		/// <returns>A <see cref="DataContractSerializer"/> that can be used to serialize library objects.</returns>
		public static DataContractSerializer GetSerializer()
		{
			// The arguments after the namespace allow up to int.MaxValue objects in the graph,
			// skip unknown data contract members and preserve object references, so shared groups
			// or templates are written once and referenced by id.
			return new DataContractSerializer(
				typeof( Library ),
				"Library",
				NestingXMLNamespaces.MATERIAL_LIBRARY,
				null,
				int.MaxValue,
				false,
				true,
				null,
				null );
		}

        /// <summary>
		/// Get a serializer that can be used to serialize a Collection of MaterialTemplates.
		/// </summary>
		/// <returns>A <see cref="DataContractSerializer"/> that can be used to serialize library MaterialTemplates.</returns>
		public static DataContractSerializer GetMaterialCollectionSerializer()
		{
			// Same settings as the library serializer, but the root element is MaterialTemplates
			// in the template namespace, so this XML is not interchangeable with a *.library file.
			return new DataContractSerializer( 
                typeof( ReadOnlyCollection<MaterialTemplate> ), 
                Library.MaterialCollectionRootNamespace, 
                NestingXMLNamespaces.MATERIAL_TEMPLATE,
                null,
                int.MaxValue,
                false,
                true,
                null,
                null );
		}

        /// <summary>
        /// Returns XML representation of the set of templates as a string.
        /// </summary>
        /// <param name="templates">Collection of templates.</param>
        /// <returns>string containing the XML representation.</returns>
        public static string GetSerializedMaterialCollectionText( ReadOnlyCollection<MaterialTemplate> templates )
        {
            var serializer = Library.GetMaterialCollectionSerializer();

            var serializedData = new StringBuilder();

            using ( var xw = XmlWriter.Create( serializedData ) )
            {
                // Writing start, attributes and content separately is what lets the two extra
                // namespace declarations land on the root element; WriteObject would close the
                // start tag before they could be added.
                serializer.WriteStartObject( xw, templates );

                // Magic: we need to write these namespaces manually so they'll be included as object attributes.
                // Otherwise the SQLXML printer won't find them and won't insert the structure automatically.
                xw.WriteAttributeString( "xmlns", "a1", null, "http://quaneren.com/xml" );
                xw.WriteAttributeString( "xmlns", "a2", null, "http://quaneren.com/xml/nesting" );
     
                // Must follow the namespace attributes, because once child content is written no
                // more attributes can be added to the root element.
                serializer.WriteObjectContent( xw, templates );

                serializer.WriteEndObject( xw );
            }

            return serializedData.ToString();
        }

        /// <summary>
        /// Expects XML produced by GetSerializedMaterialCollectionText. Returns null if the root
        /// deserializes to some type other than ReadOnlyCollection&lt;MaterialTemplate&gt;.
        /// </summary>
        public static ReadOnlyCollection<MaterialTemplate> DeserializeMaterialCollection( string xml )
        {
            using ( var stream = new MemoryStream() )
            {
                // The string is encoded as UTF-16 because the reader has to detect the encoding
                // from the bytes; the in-memory text carries no encoding of its own.
                var arr = Encoding.Unicode.GetBytes( xml );
                stream.Write( arr, 0, arr.Length );
                // Rewind so ReadObject starts at the first byte rather than at the end of what was
                // just written.
                stream.Position = 0;
                return Library.GetMaterialCollectionSerializer()
                    .ReadObject( stream ) as ReadOnlyCollection<MaterialTemplate>;
            }
        }

		/// <summary>
		/// Create a default material template for use in a new library.
		/// </summary>
		/// <returns>The new MaterialTemplate object.</returns>
		public static MaterialTemplate GetDefaultMaterialTemplate()
		{
			// The default library material: a roll of width 60 and length 20 with a solid pattern
			// of 60, a light grey with lightness 0.9, measured in linear yards.
			return new RollTemplate(
				Library.DefaultMaterialId,
				new NonnegativeDouble( 0.125 ),
				new NonnegativeDouble( 0.5 ),
				new PositiveDouble( 60 ),
				new PositiveDouble( 20 ),
				new SolidMaterialPattern( 60 ),
				Library.DefaultMaterialName,
				new HSLColor( 0, 0, 0.9 ),
				0.0,
				MaterialUnit.LinearYards,
				PowerLevelSettings.Default,
				false );
		}

		/// <summary>
		/// Builds a placeholder roll from tab-separated text laid out as id, name, hex colour
		/// without '#', and a flag, as produced by BasicMaterialData.TabDelimitedData. Fields after
		/// the fourth are ignored; sizes are fixed at 1.0 and margins at zero.
		/// </summary>
		public static MaterialTemplate GetMaterialTemplate( string data )
		{
			var split = data.Split( '\t' );

			// We don't want to fail here but we need to know about the material issue
			// as we are handing revision marks in the future, protect the app
			if ( split.Length < 4 )
			{
				// Short input gives null rather than an exception, so callers must check. A
				// malformed colour or a flag other than "True" or "False" still throws.
				return null;
			}

			return new RollTemplate(
				split[0],
				NonnegativeDouble.Zero,
				NonnegativeDouble.Zero,
				new PositiveDouble( 1.0 ),
				new PositiveDouble( 1.0 ),
				new SolidMaterialPattern( 60.0 ),
				split[1],
				HSLColor.FromWebColor( "#" + split[2] ),
				0,
				MaterialUnit.LinearYards,
				PowerLevelSettings.Default,
				bool.Parse( split[3] ) );
		}

		/// <summary>
		/// Create a default group for use in a new library.
		/// </summary>
		/// <returns>The new MaterialTemplateGroup object.</returns>
		public static MaterialGroup GetDefaultRootGroup()
		{
			// The tree is always Root, then Default group, then the default roll template, so a
			// new library always has at least one material.
			var root = new MaterialGroup(
							Library.DefaultRootName,
							new MaterialGroup(
								Library.DefaultGroupName,
								Library.GetDefaultMaterialTemplate() ) );

			return root;
		}

		#endregion Methods

		#region Load & Save

		/// <summary>
		/// The archive entry holding the library's group tree.
		/// </summary>
		public static readonly string LibraryEntryName = "Library.xml";
		/// <summary>
		/// Textures are stored as "Textures\&lt;material id&gt;&lt;extension&gt;".
		/// </summary>
		public static readonly string TexturesBaseEntryName = "Textures";
		/// <summary>
		/// Thumbnails are stored as "Thumbnails\&lt;material id&gt;.png".
		/// </summary>
		public static readonly string ThumbnailsBaseEntryName = "Thumbnails";
		public static readonly int MaximumThumbnailWidth = 64;
		public static readonly int MaximumThumbnailHeight = 64;

		/// <summary>
		/// Guards the archive file; every read and write of it goes through this lock.
		/// </summary>
		internal object ArchiveLock = new object();

		/// <summary>
		/// The deserializer does not run constructors or field initializers, so the lock would be
		/// null after Load without this.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			ArchiveLock = new object();
		}

		/// <summary>
		/// Opens the archive file: for reading shared, otherwise exclusively, creating it for
		/// ZipArchiveMode.Create.
		/// </summary>
		internal static ZipArchive OpenArchive( string archivePath, ZipArchiveMode mode )
		{
			var stream = mode == ZipArchiveMode.Read
				? new FileStream( archivePath, FileMode.Open, FileAccess.Read, FileShare.Read )
				: new FileStream( archivePath, mode == ZipArchiveMode.Create ? FileMode.Create : FileMode.Open, FileAccess.ReadWrite, FileShare.None );
			return new ZipArchive( stream, mode, false );
		}

		/// <summary>
		/// The library written as XML, with the namespace prefixes declared once on the root.
		/// </summary>
		private byte[] GetLibraryXml()
		{
			var serializer = GetSerializer();
			using ( var stream = new MemoryStream() )
			{
				using ( var writer = XmlDictionaryWriter.CreateTextWriter( stream, Encoding.UTF8, false ) )
				{
					serializer.WriteStartObject( writer, this );
					writer.WriteAttributeString( "xmlns", "a1", null, "http://quaneren.com/xml" );
					writer.WriteAttributeString( "xmlns", "a2", null, NestingXMLNamespaces.MATERIAL_TEMPLATE );
					serializer.WriteObjectContent( writer, this );
					serializer.WriteEndObject( writer );
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Reads the library from an open archive; null when the archive has no library entry.
		/// </summary>
		public static Library GetLibrary( ZipArchive archive )
		{
			var libraryEntry = archive.GetEntry( LibraryEntryName );
			if ( libraryEntry == null )
				return null;

			using ( var libraryEntryStream = libraryEntry.Open() )
			{
				return (Library) GetSerializer().ReadObject( libraryEntryStream );
			}
		}

		/// <summary>
		/// Returns null when the file exists but cannot be read or parsed. A missing file or a
		/// missing library entry gives a new library with the default tree, which is saved at once
		/// to that path.
		/// </summary>
		public static Library Load( string archivePath )
		{
			if ( File.Exists( archivePath ) )
			{
				try
				{
					using ( var archive = OpenArchive( archivePath, ZipArchiveMode.Read ) )
					{
						var library = GetLibrary( archive );
						if ( library != null )
							return library;
					}
				}
				catch ( Exception )
				{
					return null;
				}
			}

			var newLibrary = new Library();
			newLibrary.Save( archivePath, false );
			return newLibrary;
		}

		/// <summary>
		/// Writes the group tree into the archive, keeping its textures and thumbnails. The tree is
		/// written to XML at once, so later changes do not reach a save still running on the
		/// background thread.
		/// </summary>
		public void Save( string archivePath, bool useBackgroundThread = true )
		{
			var libraryXml = GetLibraryXml();
			if ( useBackgroundThread )
				Task.Factory.StartNew( () => WriteLibraryEntry( archivePath, libraryXml ) );
			else
				WriteLibraryEntry( archivePath, libraryXml );
		}

		private void WriteLibraryEntry( string archivePath, byte[] libraryXml )
		{
			lock ( ArchiveLock )
			{
				var mode = File.Exists( archivePath ) ? ZipArchiveMode.Update : ZipArchiveMode.Create;
				using ( var archive = OpenArchive( archivePath, mode ) )
				{
					// A zip may hold two entries with the same name, so the old entry goes first.
					if ( mode == ZipArchiveMode.Update )
						archive.GetEntry( LibraryEntryName )?.Delete();

					var libraryEntry = archive.CreateEntry( LibraryEntryName, CompressionLevel.Optimal );
					using ( var libraryEntryStream = libraryEntry.Open() )
					{
						libraryEntryStream.Write( libraryXml, 0, libraryXml.Length );
					}
				}
			}
		}

		#endregion Load & Save

		#region Textures

		internal static string GetTextureEntryName( string materialId )
		{
			return TexturesBaseEntryName + "\\" + materialId;
		}

		internal static string GetThumbnailEntryName( string materialId )
		{
			return ThumbnailsBaseEntryName + "\\" + materialId + ".png";
		}

		/// <summary>
		/// The texture of a material, whatever its extension; null when there is none. Names match
		/// without case.
		/// </summary>
		public static ZipArchiveEntry GetTextureEntry( ZipArchive archive, string materialId )
		{
			var baseName = GetTextureEntryName( materialId );
			return archive.Entries.FirstOrDefault( e =>
				e.FullName.StartsWith( baseName, StringComparison.OrdinalIgnoreCase ) &&
				string.Equals( Path.GetFileNameWithoutExtension( e.FullName.Substring( TexturesBaseEntryName.Length + 1 ) ), materialId, StringComparison.OrdinalIgnoreCase ) );
		}

		public static ZipArchiveEntry GetThumbnailEntry( ZipArchive archive, string materialId )
		{
			var name = GetThumbnailEntryName( materialId );
			return archive.Entries.FirstOrDefault( e => string.Equals( e.FullName, name, StringComparison.OrdinalIgnoreCase ) );
		}

		internal T ReadArchive<T>( string archivePath, Func<ZipArchive, T> read )
		{
			lock ( ArchiveLock )
			{
				if ( !File.Exists( archivePath ) )
					return default( T );

				using ( var archive = OpenArchive( archivePath, ZipArchiveMode.Read ) )
				{
					return read( archive );
				}
			}
		}

		public bool HasTexture( string archivePath, string materialId )
		{
			return ReadArchive( archivePath, a => GetTextureEntry( a, materialId ) != null );
		}

		/// <summary>
		/// The texture's extension including its dot, such as ".png"; null without a texture.
		/// </summary>
		public string GetTextureExtension( string archivePath, string materialId )
		{
			return ReadArchive( archivePath, a =>
			{
				var entry = GetTextureEntry( a, materialId );
				return entry == null ? null : Path.GetExtension( entry.FullName );
			} );
		}

		/// <summary>
		/// Writes the texture to the file, overwriting it; false without a texture.
		/// </summary>
		public bool ExtractTexture( string archivePath, string materialId, string filePath )
		{
			return ReadArchive( archivePath, a =>
			{
				var entry = GetTextureEntry( a, materialId );
				if ( entry == null )
					return false;

				using ( var entryStream = entry.Open() )
				using ( var file = File.Create( filePath ) )
				{
					entryStream.CopyTo( file );
				}
				return true;
			} );
		}

		internal static void RemoveTextureEntries( ZipArchive archive, string materialId )
		{
			GetTextureEntry( archive, materialId )?.Delete();
			GetThumbnailEntry( archive, materialId )?.Delete();
		}

		private static void CopyEntry( ZipArchive archive, ZipArchiveEntry source, string entryName, CompressionLevel compressionLevel )
		{
			using ( var buffer = new MemoryStream() )
			{
				using ( var sourceStream = source.Open() )
				{
					sourceStream.CopyTo( buffer );
				}

				var entry = archive.CreateEntry( entryName, compressionLevel );
				using ( var entryStream = entry.Open() )
				{
					buffer.Position = 0;
					buffer.CopyTo( entryStream );
				}
			}
		}

		/// <summary>
		/// Gives the destination material a copy of the source's texture and thumbnail, replacing
		/// what it had.
		/// </summary>
		public void CloneTexture( string archivePath, string sourceId, string destinationId )
		{
			lock ( ArchiveLock )
			{
				using ( var archive = OpenArchive( archivePath, ZipArchiveMode.Update ) )
				{
					var texture = GetTextureEntry( archive, sourceId );
					if ( texture == null )
						return;

					var thumbnail = GetThumbnailEntry( archive, sourceId );
					var textureName = GetTextureEntryName( destinationId ) + Path.GetExtension( texture.FullName );

					RemoveTextureEntries( archive, destinationId );
					CopyEntry( archive, texture, textureName, CompressionLevel.Optimal );
					if ( thumbnail != null )
						CopyEntry( archive, thumbnail, GetThumbnailEntryName( destinationId ), CompressionLevel.NoCompression );
				}
			}
		}

		private void RemoveTexturesTask( object state )
		{
			var typedState = (TexturesRemoveTaskState) state;
			lock ( ArchiveLock )
			{
				if ( !File.Exists( typedState.ArchivePath ) )
					return;

				using ( var archive = OpenArchive( typedState.ArchivePath, ZipArchiveMode.Update ) )
				{
					foreach ( var materialId in typedState.MaterialIds )
						RemoveTextureEntries( archive, materialId );
				}
			}
		}

		/// <summary>
		/// Removes the texture and thumbnail on a background task.
		/// </summary>
		public void RemoveTexture( string archivePath, string materialId )
		{
			RemoveTextures( archivePath, new[] { materialId } );
		}

		public void RemoveTextures( string archivePath, IEnumerable<string> materialIds )
		{
			Task.Factory.StartNew( RemoveTexturesTask, new TexturesRemoveTaskState( archivePath, materialIds ) );
		}

		#endregion Textures

		#region Properties

		/// <summary>
		/// Gets the tree root of layout material libraries.  Material templates are always leaf nodes.
		/// </summary>
		public MaterialGroup Root
		{
			// The data contract serializer does not run constructors, so _root can be null after
			// loading a file without a Root element; the default tree is created on first read.
			get { return _root ?? ( _root = GetDefaultRootGroup() ); }
		}

		#endregion Properties

		#region Data Members

		/// <summary>
		/// The default library root name.
		/// </summary>
		public static readonly string DefaultRootName = "Root";
		/// <summary>
		/// The default material id.
		/// </summary>
		public static readonly string DefaultMaterialId = "0001";
		/// <summary>
		/// The default material name.
		/// </summary>
		public static readonly string DefaultMaterialName = "Default";
		/// <summary>
		/// The default template group.
		/// </summary>
		public static readonly string DefaultGroupName = "Default";
		/// <summary>
		/// The group that materials read from PSXML files are added to.
		/// </summary>
		public static readonly string PsxmlGroupName = "Psxml";
		/// <summary>
		/// The group that materials taken from projects are added to.
		/// </summary>
		public static readonly string ProjectGroupName = "Project";

		/// <summary>
		/// The member name "Root" is part of the saved file format; renaming it would stop existing
		/// libraries from loading.
		/// </summary>
		[DataMember( Name = "Root" )]
		private MaterialGroup _root;

		#endregion Data Members
	}
}
