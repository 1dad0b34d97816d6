/*
 * Gives the application one shared instance that loads the material library from the preferences'
 * library location and passes texture operations to it along with that location. The loaded
 * library is cached in _library. InvalidateLibrary clears it, so the next read of Library loads
 * the file again. A location change, Reset and Reload all keep the old instance, invalidate the
 * cache, then raise LibraryChanged with the old and new library; reading Library for that event is
 * what triggers the reload. Methods that write to the library file raise LastSavedDateTime so
 * bound views re-read the file's timestamp.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Properties;
using GalaSoft.MvvmLight;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class LibraryManager : ObservableObject
	{
		private static LibraryManager _default;

		/// <summary>
		/// Every instance, not only Default, attaches to the preferences singleton, and nothing
		/// here detaches it.
		/// </summary>
		public LibraryManager()
		{
			MaterialLibraryPreferences.Default.LibraryLocationChanged += Preferences_LibraryLocationChanged;
		}
		
		#region Accessors

		/// <summary>
		/// Nulling the field is enough to force a reload, because the Library getter reloads
		/// whenever the field is null.
		/// </summary>
		private void InvalidateLibrary()
		{
			_library = null;
			RaisePropertyChanged(() => Library);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		private void Preferences_LibraryLocationChanged(object sender, EventArgs e)
		{
			// The old instance must be captured before InvalidateLibrary nulls the field. Passing
			// Library afterwards loads from the new location.
			var oldLibrary = _library;
			InvalidateLibrary();
			OnLibraryChanged(oldLibrary, Library);

			// A null Library is treated as a failed load. Because null is never cached, this read
			// tries the load once more.
			if (Library == null)
            {
				MessageBox.Show(Resources.LibraryLoadFailedError, Resources.LibraryLoadErrorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if (!MaterialLibraryPreferences.SilentMode)
			{
				MessageBox.Show(Resources.LibraryLoadSuccessful, Resources.LibraryLoadSuccessfulTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
		}
		/// <summary>
		/// Created on first access; every later access returns the same instance.
		/// </summary>
		public static LibraryManager Default => _default = _default ?? new LibraryManager();

		private Library _library;
		/// <summary>
		/// A null result from Library.Load is not cached, so every read of Library retries the load
		/// until one succeeds.
		/// </summary>
		public Library Library => _library = _library ?? Library.Load(MaterialLibraryPreferences.Default.LibraryLocation);

		public event EventHandler<LibraryChangedEventArgs> LibraryChanged;
		/// <summary>
		/// Raises the <see cref="LibraryChanged"/> event.
		/// </summary>
		private void OnLibraryChanged(Library oldLibrary, Library newLibrary)
		{
			LibraryChanged?.Invoke(this, new LibraryChangedEventArgs(oldLibrary, newLibrary));
		}

		/// <summary>
		/// Goes through the Library getter, so if nothing is loaded yet, it loads first and then
		/// saves.
		/// </summary>
		public void Save(bool useBackgroundThread = true)
		{
			Library.Save(MaterialLibraryPreferences.Default.LibraryLocation, useBackgroundThread);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		/// <summary>
		/// Read from the file's metadata on each access, not from the in-memory library.
		/// </summary>
		public string LastSavedDateTime => new FileInfo(MaterialLibraryPreferences.Default.LibraryLocation).LastWriteTime.ToString(CultureInfo.CurrentCulture);

		#endregion

		#region Actions

		/// <summary>
		/// Deletes the library file, then reloads from the same path, so the reload runs with the
		/// file gone.
		/// </summary>
		public void Reset()
		{
			if (MaterialLibraryPreferences.Default.LibraryLocationInfo.Exists)
				MaterialLibraryPreferences.Default.LibraryLocationInfo.Delete();

			var oldLibrary = _library;
			InvalidateLibrary();
			OnLibraryChanged(oldLibrary, Library);
		}

		/// <summary>
		/// Any unsaved changes in the cached instance are dropped, because it is replaced by a
		/// fresh load from disk.
		/// </summary>
		public void Reload()
		{
			var oldLibrary = _library;
			InvalidateLibrary();
			OnLibraryChanged(oldLibrary, Library);
		}

		#endregion

		#region Textures

		/// <summary>
		/// These read-only texture calls do not raise LastSavedDateTime. The calls that modify
		/// textures below do.
		/// </summary>
		public ImageSource GetThumbnail(string materialId)
		{
			return Library.GetThumbnail(MaterialLibraryPreferences.Default.LibraryLocation, materialId);
		}

		public string GetTextureExtension(string materialId)
		{
			return Library.GetTextureExtension(MaterialLibraryPreferences.Default.LibraryLocation, materialId);
		}

		public bool ExtractTexture(string materialId, string filePath)
		{
			return Library.ExtractTexture(MaterialLibraryPreferences.Default.LibraryLocation, materialId, filePath);
		}

		public bool HasTexture(string materialId)
		{
			return Library.HasTexture(MaterialLibraryPreferences.Default.LibraryLocation, materialId);
		}

		/// <summary>
		/// Clones the source's texture to the target.
		/// </summary>
		/// <param name="sourceId">The id whose texture will be cloned.</param>
		/// <param name="destinationId">The destination of the texture.</param>
		public void CloneTexture(string sourceId, string destinationId)
		{
			Library.CloneTexture(MaterialLibraryPreferences.Default.LibraryLocation, sourceId, destinationId);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		public void UpdateTexture(string oldMaterialId, string newMaterialId, ImageSource imageSource)
		{
			Library.UpdateTexture(MaterialLibraryPreferences.Default.LibraryLocation, MaterialLibraryPreferences.Default.CompressionLevel, oldMaterialId, newMaterialId, imageSource);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		public void RemoveTexture(string materialId)
		{
			Library.RemoveTexture(MaterialLibraryPreferences.Default.LibraryLocation, materialId);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		public void RemoveTextures(IEnumerable<string> materialIds)
		{
			Library.RemoveTextures(MaterialLibraryPreferences.Default.LibraryLocation, materialIds);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		#endregion

		#region Members

		/// <summary>
		/// A static method that works through Default. It returns a clone of the library's default
		/// material when one exists. It falls back to the built-in template when that material is
		/// missing, when Library is null, or when any exception is thrown along the way.
		/// </summary>
		public static MaterialTemplate GetDefaultMaterialTemplate()
		{
			try
			{
				var material = Default.Library?.Root.GetMaterial(Library.DefaultMaterialId);
				return material != null ? material.Clone() : Library.GetDefaultMaterialTemplate();
			}
			catch (Exception)
			{
				return Library.GetDefaultMaterialTemplate();
			}
		}

		/// <summary>
		/// Attempts to add a material to the Psxml group.  If it doesn't exist yet, it is made.
		/// </summary>
		/// <param name="template"></param>
		public void AddPsxmlMaterial(MaterialTemplate template)
		{
			// If Root already returns a material with this id, nothing is added and nothing is
			// saved.
			var material = Library.Root.GetMaterial(template.MaterialId);
			if (material != null)
				return;

			var group = Library.Root.Groups.FirstOrDefault(g => g.Name == Library.PsxmlGroupName);
			if (group == null)
			{
				// The group is created on first use and added with Groups.Add. GetPsxmlGroup adds
				// it through ImportGroup instead.
				group = new MaterialGroup(Library.PsxmlGroupName, Library.Root, false);
				Library.Root.Groups.Add(group);
			}
			// A clone is stored, so later edits to the caller's template do not reach the library.
			group.Materials.Add(template.Clone());
			Save();
		}

		/// <summary>
		/// Unlike AddPsxmlMaterial, this does not save, so a newly created group exists only in
		/// memory until the next Save.
		/// </summary>
		public MaterialGroup GetPsxmlGroup()
		{
			var group = Library.Root.Groups.FirstOrDefault(g => g.Name == Library.PsxmlGroupName);
			if (group == null)
			{
				group = new MaterialGroup(Library.PsxmlGroupName, Library.Root, false);
				Library.Root.ImportGroup(group);
			}
			return group;
		}

		/// <summary>
		/// Attempts to add a material to the Project group.  If it doesn't exist yet, it is made.
		/// </summary>
		/// <param name="template"></param>
		public void AddProjectMaterial(MaterialTemplate template)
		{
			// Same steps as AddPsxmlMaterial, but for the project group: an id Root already
			// returns means nothing is added or saved.
			var material = Library.Root.GetMaterial(template.MaterialId);
			if (material != null)
				return;

			var group = Library.Root.Groups.FirstOrDefault(g => g.Name == Library.ProjectGroupName);
			if (group == null)
			{
				group = new MaterialGroup(Library.ProjectGroupName, Library.Root, false);
				Library.Root.Groups.Add(group);
			}
			group.Materials.Add(template.Clone());

			Save();
		}

		#endregion
	}
}
