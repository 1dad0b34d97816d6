/*
 * Holds the inputs of one archive import: the source stream, the conflict option, the destination
 * archive manager and an optional progress source. The public constructor leaves the source
 * archive, source library and destination member list unset. With returns a complete set once the
 * source archive is open, and ArchiveImporter's group import relies on that complete set.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary;

namespace Quaneren.MaterialLibrary.Server.Importing
{
	public class ArchiveImporterParameters
	{
		#region Protected Constructors

		protected ArchiveImporterParameters(MemoryStream stream, MaterialLibraryImportOptions options, MaterialLibraryArchiveManager destinationArchiveManager, ZipArchive sourceArchive, Library sourceLibrary, IProcessNotificationSource notificationSource = null)
		{
			Stream = stream;
			Options = options;
			DestinationArchiveManager = destinationArchiveManager;
			// Snapshot of every material membership in the destination at construction time.
			// ToList copies it, so materials the import adds later are not in it.
			DestinationGroupMembers = destinationArchiveManager.Library.Root.GetAllGroupMembers().ToList().AsReadOnly();
			SourceArchive = sourceArchive;
			SourceLibrary = sourceLibrary;
			NotificationSource = notificationSource;
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Leaves DestinationGroupMembers null, so these parameters have to pass through With
		/// before any conflict lookup runs.
		/// </summary>
		public ArchiveImporterParameters(MemoryStream stream, MaterialLibraryImportOptions options, MaterialLibraryArchiveManager destinationArchiveManager, IProcessNotificationSource notificationSource = null)
		{
			Stream = stream;
			Options = options;
			DestinationArchiveManager = destinationArchiveManager;
			NotificationSource = notificationSource;
		}

		#endregion

		#region Public Properties

		public MemoryStream Stream { get; }

		public MaterialLibraryImportOptions Options { get; }

		public MaterialLibraryArchiveManager DestinationArchiveManager { get; }

		public IProcessNotificationSource NotificationSource { get; }

		public ZipArchive SourceArchive { get; }

		public Library SourceLibrary { get; }

		public ReadOnlyCollection<MaterialGroupMember> DestinationGroupMembers { get; }

		#endregion

		#region Public Methods

		public ArchiveImporterParameters With(ZipArchive sourceArchive, Library sourceLibrary)
		{
			// The notification source is passed on, so the returned parameters keep the caller's
			// choice.
			return new ArchiveImporterParameters(Stream, Options, DestinationArchiveManager, sourceArchive, sourceLibrary, NotificationSource);
		}

		#endregion
	}
}
