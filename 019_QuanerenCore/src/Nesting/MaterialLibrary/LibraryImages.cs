using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Core.Nesting.MaterialLibrary.TaskStates;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	/// <summary>
	/// The texture and thumbnail operations of a Library that take or give WPF images. They are kept
	/// apart from Library so that its data contract needs no WPF types.
	/// </summary>
	public static class LibraryImages
	{
		/// <summary>
		/// The material's thumbnail; null when it has none or it cannot be decoded.
		/// </summary>
		public static ImageSource GetThumbnail( this Library library, string archivePath, string materialId )
		{
			return library.ReadArchive( archivePath, a =>
			{
				var entry = Library.GetThumbnailEntry( a, materialId );
				if ( entry == null )
					return null;

				using ( var entryStream = entry.Open() )
				{
					return (ImageSource) entryStream.LoadAsImage().Image;
				}
			} );
		}

		private static void UpdateTexturesTask( Library library, TexturesUpdateTaskState typedState )
		{
			lock ( library.ArchiveLock )
			{
				var mode = File.Exists( typedState.ArchivePath ) ? ZipArchiveMode.Update : ZipArchiveMode.Create;
				using ( var archive = Library.OpenArchive( typedState.ArchivePath, mode ) )
				{
					if ( mode == ZipArchiveMode.Update )
					{
						Library.RemoveTextureEntries( archive, typedState.OldMaterialId );
						Library.RemoveTextureEntries( archive, typedState.NewMaterialId );
					}

					if ( !typedState.HasImage )
						return;

					// The texture keeps the bytes and the extension of the file it came from.
					var extension = typedState.ImageUriSource != null && typedState.ImageUriSource.IsFile
						? Path.GetExtension( typedState.ImageUriSource.LocalPath )
						: ".png";
					var textureEntry = archive.CreateEntry( Library.GetTextureEntryName( typedState.NewMaterialId ) + extension, typedState.CompressionLevel );
					using ( var textureStream = textureEntry.Open() )
					{
						if ( typedState.ImageUriSource != null && typedState.ImageUriSource.IsFile )
						{
							using ( var file = File.OpenRead( typedState.ImageUriSource.LocalPath ) )
								file.CopyTo( textureStream );
						}
						else
						{
							typedState.ImageStreamSource.Position = 0;
							typedState.ImageStreamSource.CopyTo( textureStream );
						}
					}

					if ( typedState.ThumbnailImage == null )
						return;

					var encoder = new PngBitmapEncoder();
					encoder.Frames.Add( BitmapFrame.Create( typedState.ThumbnailImage ) );
					var thumbnailEntry = archive.CreateEntry( Library.GetThumbnailEntryName( typedState.NewMaterialId ), CompressionLevel.NoCompression );
					using ( var thumbnailStream = thumbnailEntry.Open() )
					{
						encoder.Save( thumbnailStream );
					}
				}
			}
		}

		/// <summary>
		/// Replaces the texture of the old id by the image, stored under the new id, together with a
		/// thumbnail of at most MaximumThumbnailWidth by MaximumThumbnailHeight. A null image only
		/// removes the texture. The archive is written on a background task.
		/// </summary>
		public static void UpdateTexture( this Library library, string archivePath, CompressionLevel compressionLevel, string oldMaterialId, string newMaterialId, ImageSource imageSource )
		{
			var image = imageSource as BitmapImage;
			BitmapImage thumbnail = null;
			if ( image != null )
			{
				var scale = Math.Min( 1.0, Math.Min( Library.MaximumThumbnailWidth / (double) image.PixelWidth, Library.MaximumThumbnailHeight / (double) image.PixelHeight ) );
				var width = Math.Max( 1, (int) Math.Round( image.PixelWidth * scale ) );
				var height = Math.Max( 1, (int) Math.Round( image.PixelHeight * scale ) );
				var result = image.UriSource != null
					? image.UriSource.LoadAsImage( configurator: i => { i.DecodePixelWidth = width; i.DecodePixelHeight = height; } )
					: image.StreamSource.LoadAsImage( configurator: i => { i.DecodePixelWidth = width; i.DecodePixelHeight = height; } );
				thumbnail = result.Image;
			}

			var state = new TexturesUpdateTaskState( archivePath, compressionLevel, oldMaterialId, newMaterialId, image, thumbnail );
			Task.Factory.StartNew( () => UpdateTexturesTask( library, state ) );
		}
	}
}
