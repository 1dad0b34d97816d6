/*
 * Merges a zipped material library, read from a stream, into a destination library held by an
 * archive manager. Import opens the source archive and binds parameters to it. It then flattens
 * the source groups parents first and imports each one, counting changes in one shared
 * ImportResult. When a source material's id already exists in the destination, the chosen option
 * decides its fate: skip, replace in place, move, or clone under a new id. Textures and thumbnails
 * are copied along with the material. Failures and cancellation come back as an ImportResult
 * carrying an exception rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server.Properties;

namespace Quaneren.MaterialLibrary.Server.Importing
{
	public static class ArchiveImporter
	{
		#region Private Methods

		/// <summary>
		/// Yields every group below the given one, depth first, with each parent before its
		/// children; the given group itself is not yielded. For a root holding A (which holds B)
		/// and then C, the order is A, B, C.
		/// </summary>
		private static IEnumerable<MaterialGroup> GetGroups(MaterialGroup group)
		{
			foreach (var subgroup in group.Groups)
			{
				yield return subgroup;

				foreach (var g in GetGroups(subgroup))
				{
					yield return g;
				}
			}
		}

		/// <summary>
		/// Swaps the file name of an entry for the new id, keeping the folder part up to the last
		/// backslash and the extension from the last dot. For "tex\Oak.png" and "Oak_0001" the
		/// result is "tex\Oak_0001.png". With no backslash or no dot it returns null.
		/// </summary>
		private static string ReplaceEntryNameWithNewId(ZipArchiveEntry entry, string materialId)
		{
			var slashIndex = entry.FullName.LastIndexOf('\\');
			var pngIndex = entry.FullName.LastIndexOf('.');
			if (slashIndex == -1 || pngIndex == -1) { return null; }
			return entry.FullName.Substring(0, slashIndex + 1) + materialId + entry.FullName.Substring(pngIndex, entry.FullName.Length - pngIndex);
		}

		/// <summary>
		/// Copies a material's texture, then its thumbnail, from the source archive into the
		/// destination archive, renamed to the new id when one is given. Without a new id, the
		/// destination's texture for that id is removed first so the copy takes its place. With a
		/// new id nothing is removed, so the existing material under the old id keeps its files. A
		/// missing texture returns early, and the thumbnail is then not copied either.
		/// </summary>
		private static void CopyTextureAndThumbnail(ArchiveImporterParameters parameters, string materialId, string newMaterialId = null)
		{
			var replacingId = !string.IsNullOrWhiteSpace(newMaterialId);

			if (!replacingId)
			{
				parameters.DestinationArchiveManager.RemoveTexture(materialId);
			}

			var textureEntry = MaterialLibraryArchiveManager.GetTextureEntry(parameters.SourceArchive, materialId);
			if (textureEntry == null) { return; }
			MaterialLibraryArchiveManager.CopyArchiveEntry(parameters.DestinationArchiveManager.Archive, textureEntry, CompressionLevel.Optimal, replacingId ? ReplaceEntryNameWithNewId(textureEntry, newMaterialId) : null);

			var thumbnailEntry = MaterialLibraryArchiveManager.GetThumbnailEntry(parameters.SourceArchive, materialId);
			if (thumbnailEntry == null) { return; }
			MaterialLibraryArchiveManager.CopyArchiveEntry(parameters.DestinationArchiveManager.Archive, thumbnailEntry, CompressionLevel.NoCompression, replacingId ? ReplaceEntryNameWithNewId(thumbnailEntry, newMaterialId) : null);
		}

		/// <summary>
		/// Replaces the existing destination material inside the group that already holds it,
		/// keeping its position. The index is read before the removal, and the clone is inserted at
		/// that index. If the template was not in the list, the clone is appended instead.
		/// </summary>
		private static void ImportMaterialToCurrentGroup(ArchiveImporterParameters parameters, MaterialGroupMember member, MaterialTemplate template, ImportResult result)
		{
			var index = member.Group.Materials.IndexOf(member.Template);

			member.Group.RemoveMaterial(member.Template);
			if (index == -1) { member.Group.AddMaterial(template.Clone()); }
			else { member.Group.Materials.Insert(index, template.Clone()); }

			// The existing id equals the imported template's id, because members are matched by
			// id, so the files land under the same name.
			CopyTextureAndThumbnail(parameters, member.Template.MaterialId);

			result.ChangeCount++;
		}

		/// <summary>
		/// Removes the existing material from its current group and appends a clone of the imported
		/// template to the destination group, which amounts to moving it. Its files are replaced
		/// under the same id.
		/// </summary>
		private static void ImportMaterialToDestinationGroup(ArchiveImporterParameters parameters, MaterialGroupMember member, MaterialTemplate template, MaterialGroup destinationGroup, ImportResult result)
		{
			member.Group.RemoveMaterial(member.Template);
			destinationGroup.AddMaterial(template.Clone());

			CopyTextureAndThumbnail(parameters, member.Template.MaterialId);

			result.ChangeCount++;
		}

		/// <summary>
		/// Returns the first id of the form baseName_NNNN, counting up from 0001, that the library
		/// does not use yet. If "Oak_0001" is taken and "Oak_0002" is free, the loop runs twice and
		/// returns "Oak_0002". Past 9999, D4 only pads to four digits, so the number grows to five.
		/// </summary>
		private static string GetNewId(Library library, string baseName)
		{
			var increment = 1;

			string materialId;
			do
			{
				materialId = $"{baseName}_{increment++:D4}";
			} while (library.Root.UniqueIds.Contains(materialId));

			return materialId;
		}
		
		/// <summary>
		/// Keeps the existing material and adds a clone of the imported template under a fresh id
		/// to the destination group. The source files are copied under that new id, and the
		/// existing material's files are left as they are.
		/// </summary>
		private static void ImportMaterialToDestinationGroupWithNewId(ArchiveImporterParameters parameters, MaterialGroupMember member, MaterialTemplate template, MaterialGroup destinationGroup, ImportResult result)
		{
			var newId = GetNewId(parameters.DestinationArchiveManager.Library, member.Template.MaterialId);

			var newTemplate = template.Clone().WithMaterialId(newId);
			destinationGroup.AddMaterial(newTemplate);

			CopyTextureAndThumbnail(parameters, member.Template.MaterialId, newId);

			result.ChangeCount++;
		}

		/// <summary>
		/// Imports the materials of one source group into the group at the same path in the
		/// destination, creating missing groups along that path first; a created group is a change.
		/// </summary>
		private static void ImportGroup(MaterialGroup group, ArchiveImporterParameters parameters, ImportResult result)
		{
			// The source path with its root segment stripped locates the matching destination
			// group, so the structure is mirrored relative to the root.
			var groupPath = MaterialLibraryManager.RemoveRootFromGroupPath(MaterialLibraryManager.GetGroupPath(group));
			var destinationGroup = parameters.DestinationArchiveManager.Library.Root;
			// Parents come before their children, so each group the import adds is counted once.
			if (MaterialLibraryManager.GetMaterialGroup(destinationGroup, groupPath) == null) { result.ChangeCount++; }
			// Creates any groups missing along the path, so the lookup below can find the group.
			// If it still returns null, this group's materials are skipped.
			MaterialLibraryManager.ValidateGroupStructure(destinationGroup, groupPath);

			var destinationMaterialGroup = MaterialLibraryManager.GetMaterialGroup(destinationGroup, groupPath);
			if (destinationMaterialGroup == null) { return; }

			foreach (var template in group.Materials)
			{
				// Matches by material id across all destination groups, using the member list
				// taken when the parameters were bound. Only materials that existed before this
				// import count as conflicts.
				var member = parameters.DestinationGroupMembers.FirstOrDefault(g => g.Template.MaterialId.Equals(template.MaterialId));
				if (member == null)
				{
					// With no conflict, the clone is appended and its files are copied; any
					// texture already stored under that id is removed first.
					destinationMaterialGroup.Materials.Add(template.Clone());
					CopyTextureAndThumbnail(parameters, template.MaterialId);

					result.ChangeCount++;
				}
				else
				{
					switch (parameters.Options)
					{
						case MaterialLibraryImportOptions.Skip:
							// Do nothing
							break;
						case MaterialLibraryImportOptions.OverrideInCurrentGroup:
							ImportMaterialToCurrentGroup(parameters,  member, template, result);
							break;
						case MaterialLibraryImportOptions.OverrideAndMoveToDestinationGroup:
							ImportMaterialToDestinationGroup(parameters, member, template, destinationMaterialGroup, result);
							break;
						case MaterialLibraryImportOptions.CloneToDestinationGroupWithNewId:
							ImportMaterialToDestinationGroupWithNewId(parameters, member, template, destinationMaterialGroup, result);
							break;
						// An option value outside the four handled ones throws here, and Import
						// turns that into a failed result.
						default: throw new ArgumentOutOfRangeException();
					}
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns instead of throwing. Errors and cancellation both give an ImportResult with an
		/// exception and a zero ChangeCount, while changes already applied to the destination
		/// library stay.
		/// </summary>
		public static ImportResult Import(ArchiveImporterParameters parameters)
		{
			try
			{
				var result = new ImportResult();

				// The ZipArchive owns the stream and disposes it when this block ends, because
				// leaveOpen is not set.
				using (var sourceArchive = new ZipArchive(parameters.Stream, ZipArchiveMode.Read))
				{
					var sourceLibrary = MaterialLibraryArchiveManager.GetLibrary(sourceArchive);
					// Rebinds the parameters to the open source archive and its library. This also
					// snapshots the destination members before any group is imported.
					var archiveParameters = parameters.With(sourceArchive, sourceLibrary);

					// Only groups below the source root are listed; their count becomes the
					// progress maximum.
					var groups = GetGroups(sourceLibrary.Root).ToList();

					// Progress runs from 0 to the group count and advances by one after each
					// group.
					if (parameters.NotificationSource != null)
					{
						parameters.NotificationSource.MinimumProgressValue = 0;
						parameters.NotificationSource.MaximumProgressValue = groups.Count;
						parameters.NotificationSource.ProgressValue = 0;
					}

					foreach (var group in groups)
					{
						ImportGroup(group, archiveParameters, result);

						if (parameters.NotificationSource != null)
						{
							parameters.NotificationSource.ProgressValue++;
							// Cancellation is checked only between groups, and only when a
							// notification source is present, so the current group always
							// finishes. Groups imported so far stay in the destination.
							if (parameters.NotificationSource.CancellationTokenSource.IsCancellationRequested)
							{
								return new ImportResult(new OperationCanceledException(Resources.ImportingProcessCanceled));
							}
						}
					}
				}

				return result;
			}
			catch (Exception ex)
			{
				return new ImportResult(ex);
			}
		}

		#endregion
	}
}
