/*
 * Stores a part library as a zip archive that holds a Groups.xml entry with the serialized group
 * tree and an Icons folder of image entries keyed by unique id. Load reads Groups.xml, or creates
 * and saves a new library when the file or the entry is absent. Save rewrites only that entry, so
 * the icons stay in place. Each icon method opens the archive again from the path it is given. It
 * does so under a per-instance lock shared with Save, so archive access through one instance
 * happens one call at a time. Decoded icons are cached in memory by unique id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Xml;             
using Quaneren.Core.Entities.Parts.TaskStates;

namespace Quaneren.Core.Entities.Parts
{
	/// <summary>
	/// A part library.
	/// </summary>
	[DataContract(Name = "Library", Namespace = "http://quaneren.com/xml/entities/parts")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class Library
	{
		#region Static public functions
		/// <summary>
		/// Name of the archive entry that holds the serialized library; Save deletes and recreates
		/// it, and Load reads it.
		/// </summary>
		public static readonly string GroupsEntryName = "Groups.xml";
		/// <summary>
		/// Folder prefix for icon entries, giving names such as Icons/abc.png for unique id abc.
		/// </summary>
		public static readonly string IconsBaseEntryName = "Icons";
		public static readonly int MaximumIconWidth = 64;
		public static readonly int MaximumIconHeight = 64;

		#endregion


		#region Instance data
		/// <summary>
		/// The only persisted state. It stays null until Root is first read, so a library saved
		/// before that writes a null root and rebuilds the default tree when Root is read after
		/// loading.
		/// </summary>
		[DataMember(Name = "Root")]
		private PartGroup _root = null;
		#endregion

		#region OnDeserialized
		/// <summary>
		/// DataContractSerializer runs neither field initializers nor constructors, so the lock and
		/// cache are recreated here. Without this, the icon methods on a loaded library would hit
		/// null fields.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			_archiveLock = new object();
			_imageCache = new Dictionary<string, ImageSource>();
		}
		#endregion

		#region Root
		/// <summary>
		/// Builds the default category tree from localized resource names, with one level of
		/// subgroups under each top-level group except Threads.
		/// </summary>
		private static PartGroup GetDefaultRootGroup()
		{
			return new PartGroup(Properties.Resources.Parts, new PartGroup[]
				{
					new PartGroup(Properties.Resources.Zippers, new PartGroup[]{ 
						new PartGroup(Properties.Resources.Zippers_Chains),
						new PartGroup(Properties.Resources.Zippers_PullsAndStops),
						new PartGroup(Properties.Resources.Zippers_Complete),
					}),
					new PartGroup(Properties.Resources.Keders, new PartGroup[]{ 
						new PartGroup(Properties.Resources.Keders),
						new PartGroup(Properties.Resources.Keders_Rail),
					}),
					new PartGroup(Properties.Resources.HooksAndLoops, new PartGroup[]{ 
						new PartGroup(Properties.Resources.HooksAndLoops_Hooks),
						new PartGroup(Properties.Resources.HooksAndLoops_Loops),
					}),
					new PartGroup(Properties.Resources.WebbingsAndCords, new PartGroup[]{ 
						new PartGroup(Properties.Resources.WebbingsAndCords_Webbings),
						new PartGroup(Properties.Resources.WebbingsAndCords_Cords),
					}),
					new PartGroup(Properties.Resources.Fasteners, new PartGroup[]{ 
						new PartGroup(Properties.Resources.Fasteners_SnapsAndButtons),
						new PartGroup(Properties.Resources.Fasteners_Grommets),
						new PartGroup(Properties.Resources.Fasteners_ScrewsAndStuds),
						new PartGroup(Properties.Resources.Fasteners_DirectionalFasteners),
					}),
					new PartGroup(Properties.Resources.Hardware, new PartGroup[]{ 
						new PartGroup(Properties.Resources.Hardware_Rings),
						new PartGroup(Properties.Resources.Hardware_Hooks),
						new PartGroup(Properties.Resources.Hardware_Buckles),
						new PartGroup(Properties.Resources.Hardware_Slides),
					}),
					new PartGroup(Properties.Resources.Threads),
				});
		}

		public PartGroup Root
		{
			get { return _root ?? (_root = GetDefaultRootGroup()); }
		}
		#endregion

		#region Load & Save
		private static DataContractSerializer GetSerializer()
		{
			// Passes no known types, an unlimited object-graph size and kept extension data.
			// preserveObjectReferences is true, so shared or cyclic group references are written
			// once with ids.
			return new DataContractSerializer(typeof(Library), "Library", "http://quaneren.com/xml/entities/parts", null, int.MaxValue, false, true, null, null);
		}

		private static void CreateGroupsEntry(Library library, ZipArchive archive)
		{
			var libSerializer = GetSerializer();
			var librariesEntry = archive.CreateEntry(GroupsEntryName, CompressionLevel.Optimal);
			using (var librariesXmlStream = librariesEntry.Open())
			{
				using (var writer = XmlDictionaryWriter.CreateTextWriter(librariesXmlStream))
				{
					// The two xmlns attributes must come between WriteStartObject and
					// WriteObjectContent so that they land on the root element, declaring both
					// namespaces once under the a1 and a2 prefixes.
					libSerializer.WriteStartObject(writer, library);
					writer.WriteAttributeString("xmlns", "a1", null, "http://quaneren.com/xml");
					writer.WriteAttributeString("xmlns", "a2", null, "http://quaneren.com/xml/entities/parts");
					libSerializer.WriteObjectContent(writer, library);
					libSerializer.WriteEndObject(writer);
				}
				if (archive.Mode == ZipArchiveMode.Update)
				{
					librariesEntry.LastWriteTime = DateTimeOffset.UtcNow.LocalDateTime;
				}
			}
		}

		private static void RemoveGroupsEntry(ZipArchive archive)
		{
			var librariesEntry = archive.GetEntry(GroupsEntryName);
			if (librariesEntry == null) return;
			librariesEntry.Delete();
		}

		/// <summary>
		/// Returns null on any exception while opening or deserializing. When the file is missing,
		/// or exists without Groups.xml, control falls through: a default library is created and
		/// saved to that path, and in the second case the entry is added to the existing archive.
		/// </summary>
		public static Library Load(string archivePath)
		{
			if (File.Exists(archivePath))
			{
				try
				{
					using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
					{
						var groupsEntry = archive.GetEntry(GroupsEntryName);
						if (groupsEntry != null)
						{
							using (var groupsEntryStream = groupsEntry.Open())
							{
								return (Library) GetSerializer().ReadObject(groupsEntryStream);
							}
						}
					}
				}
				catch (Exception)
				{
					return null;
				}
			}

			var library = new Library();
			library.Save(archivePath);
			return library;
		}


		public void Save(string archivePath)
		{
			// Uses Create for a new file and Update for an existing one, so that icon entries are
			// kept.
			var mode = File.Exists(archivePath) ? ZipArchiveMode.Update : ZipArchiveMode.Create;

			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(archivePath, mode))
				{
					if (mode == ZipArchiveMode.Update)
					{
						// Zip archives allow duplicate entry names, so the old Groups.xml is
						// deleted first; otherwise the archive would hold two entries with that
						// name.
						RemoveGroupsEntry(archive);

					}
					CreateGroupsEntry(this, archive);
				}
			}
		}
		#endregion

		#region Icon Management
		/// <summary>
		/// Appends each supported image extension to a base name. The order sets no priority,
		/// because GetIconEntry walks the archive entries rather than these names.
		/// </summary>
		private static IEnumerable<string> GetImageNames(string baseEntryName)
		{
			return new[] { ".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".wmp", ".gif", ".ico" }.Select(e => baseEntryName + e);
		}

		private static string GetIconEntryName(string uniqueId)
		{
			return string.Format("{0}/{1}", IconsBaseEntryName, uniqueId);
		}

		private static IEnumerable<string> GetIconEntryNames(string uniqueId)
		{
			return GetImageNames(GetIconEntryName(uniqueId));
		}

		public static ZipArchiveEntry GetIconEntry(ZipArchive archive, string uniqueId)
		{
			var entryNames = GetIconEntryNames(uniqueId).ToList();
			// Returns the first archive entry, in archive order, whose full name matches
			// Icons/{uniqueId} plus any listed extension, ignoring case; for example, id abc
			// matches Icons/ABC.PNG. An entry with an unlisted extension is never found.
			var iconEntry = archive.Entries.FirstOrDefault(e => entryNames.Any(n => string.Equals(e.FullName, n, StringComparison.CurrentCultureIgnoreCase)));
			return iconEntry;
		}


		public bool HasIcon(string archivePath, string uniqueId)
		{
			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
				{
					return GetIconEntry(archive, uniqueId) != null;
				}
			}
		}

		/// <summary>
		/// The entry keeps the source file's extension, so logo.png added with id abc becomes
		/// Icons/abc.png.
		/// </summary>
		public void AddIconFromFile(string archivePath, string fileName, string uniqueId)
		{
			lock (_archiveLock)
			{
				var fi = new FileInfo(fileName);
				using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Update))
				{
					archive.CreateEntryFromFile(fileName, GetIconEntryName(uniqueId) + fi.Extension);
				}
			}
		}

		public ImageSource GetIcon(string archivePath, string uniqueId)
		{
			ImageSource source;
			// A cache hit returns without opening the archive or taking the lock.
			if (_imageCache.TryGetValue(uniqueId, out source)) return source;

			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
				{
					var iconEntry = GetIconEntry(archive, uniqueId);
					if (iconEntry == null) return null;

					using (var entryStream = iconEntry.Open())
					{
						var imageResult = entryStream.LoadAsImage();
						// A failed decode returns null and is not cached, so the next call reads
						// the archive again.
						if (imageResult.Image == null) return null;

						return _imageCache[uniqueId] = imageResult.Image;
					}
				}
			}
		}

		public string GetIconExtension(string archivePath, string uniqueId)
		{
			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
				{
					var iconEntry = GetIconEntry(archive, uniqueId);
					if (iconEntry == null) return null;

					// FileInfo is used only to parse the extension, dot included; Icons/abc.png
					// gives .png.
					var fi = new FileInfo(iconEntry.FullName);
					return fi.Extension;
				}
			}
		}

		public bool ExtractIcon(string archivePath, string uniqueId, string filePath)
		{
			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Read))
				{
					var iconEntry = GetIconEntry(archive, uniqueId);
					if (iconEntry == null) return false;

					iconEntry.ExtractToFile(filePath, true);
					return true;
				}
			}
		}

		private static void RemoveIconEntry(ZipArchive archive, string uniqueId)
		{
			var entry = GetIconEntry(archive, uniqueId);
			if (entry == null) return;
			entry.Delete();
		}

		/// <summary>
		/// Runs on a task-pool thread. It opens the archive once and deletes the icon for each id
		/// in the state, skipping ids that have no icon.
		/// </summary>
		private void RemoveIconsTask(object state)
		{
			var typedState = (ImagesRemoveTaskState)state;
			lock (_archiveLock)
			{
				using (var archive = ZipFile.Open(typedState.ArchivePath, ZipArchiveMode.Update))
				{
					foreach (var uniqueId in typedState.UniqueIds)
					{
						RemoveIconEntry(archive, uniqueId);
					}
				}
			}
		}

		public void RemoveIcon(string archivePath, string uniqueId)
		{
			// The cache entry is dropped at once, but the archive entry is deleted by a task that
			// is not awaited, so it may still exist when this method returns.
			_imageCache.Remove(uniqueId);
			Task.Factory.StartNew(RemoveIconsTask, new ImagesRemoveTaskState(archivePath, new[] { uniqueId }));
		}

		public void RemoveIcons(string archivePath, IEnumerable<string> uniqueIds)
		{
			// The ids are copied to a list so they are enumerated once and the background task
			// gets a fixed collection.
			var collection = uniqueIds.ToList();
			foreach (var uniqueId in collection)
			{
				_imageCache.Remove(uniqueId);
			}
			Task.Factory.StartNew(RemoveIconsTask, new ImagesRemoveTaskState(archivePath, collection));
		}
		/// <summary>
		/// Serializes every archive open made through this instance; it is recreated in
		/// OnDeserialized.
		/// </summary>
		private object _archiveLock = new object();
		/// <summary>
		/// Holds decoded icons by unique id. GetIcon fills it, and the remove methods clear it per
		/// id.
		/// </summary>
		private Dictionary<string, ImageSource> _imageCache = new Dictionary<string, ImageSource>();
		#endregion
	}
}
