/*
 * Keeps the application's current part library behind a lazily created shared instance and loads
 * it from the path in LibraryPreferences.Default on first access. A location change, Reset and
 * Reload each drop the cached library and then read Library again, so it reloads before
 * LibraryChanged reports the old and new instances. The icon methods forward to the loaded Library
 * along with the current path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;

using Quaneren.Core;
using Quaneren.Core.Entities.Parts;

namespace Quaneren.Core.Entities.Parts
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class LibraryManager : ObservableObject
	{
		private static LibraryManager _default;

		private Library _library;

		public LibraryManager()
		{
			// Subscribing here also forces LibraryPreferences.Default to load before any library
			// does.
			LibraryPreferences.Default.LibraryLocationChanged += Preferences_LibraryLocationChanged;
		}

		private void InvalidateLibrary()
		{
			_library = null;
			RaisePropertyChanged(() => Library);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		private void Preferences_LibraryLocationChanged(object sender, EventArgs e)
		{
			var oldLibrary = _library;
			InvalidateLibrary();
			// Reading Library here performs the load from the new location; a null result means
			// Load failed.
			OnLibraryChanged(oldLibrary, Library);
			if (Library != null)
			{
				MessageBox.Show(Properties.Resources.LibraryLocationChangeSuccess, Properties.Resources.LibraryLocationChangeSuccessTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			else
			{
				MessageBox.Show(Properties.Resources.FailedLoadingLibrary, Properties.Resources.LoadError, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		public static LibraryManager Default
		{
			get { return _default ?? (_default = new LibraryManager()); }
		}

		public Library Library
		{
			get
			{
				// Library.Load returns null on failure, and that null is not cached, so each read
				// retries the load.
				return _library ?? (_library = Entities.Parts.Library.Load(LibraryPreferences.Default.LibraryLocation));
			}
			set
			{
				var oldLibrary = _library;
				Set(() => Library, ref _library, value);
				RaisePropertyChanged(() => LastSavedDateTime);
				// Raised on every assignment, with the previously cached value, which is null if
				// nothing has been loaded yet.
				OnLibraryChanged(oldLibrary, value);
			}
		}

		public event EventHandler<LibraryChangedEventArgs> LibraryChanged;

		private void OnLibraryChanged(Library oldLibrary, Library newLibrary)
		{
			LibraryChanged?.Invoke(this, new LibraryChangedEventArgs(oldLibrary, newLibrary));
		}

		public void Save()
		{
			Library.Save(LibraryPreferences.Default.LibraryLocation);
			RaisePropertyChanged(() => LastSavedDateTime);
		}

		public DateTime LastSavedDateTime
		{
			get
			{
				var fi = new FileInfo(LibraryPreferences.Default.LibraryLocation);
				return fi.LastWriteTime;
			}
		}

		public void Reset()
		{
			if (LibraryPreferences.Default.LibraryLocationInfo.Exists)
			{
				// With the file gone, the reload below finds no file, and Library.Load creates and
				// saves a fresh default library at the same path.
				LibraryPreferences.Default.LibraryLocationInfo.Delete();
			}
			var oldLibrary = _library;
			InvalidateLibrary();
			OnLibraryChanged(oldLibrary, Library);
		}

		public void Reload()
		{
			var oldLibrary = _library;
			InvalidateLibrary();
			OnLibraryChanged(oldLibrary, Library);
		}

		#region Icon Management
		public void AddIconFromFile(string fileName, string uniqueId)
		{
			Library.AddIconFromFile(LibraryPreferences.Default.LibraryLocation, fileName, uniqueId);
		}

		public ImageSource GetIcon(string uniqueId)
		{
			return Library.GetIcon(LibraryPreferences.Default.LibraryLocation, uniqueId);
		}
		public string GetIconExtension(string uniqueId)
		{
			return Library.GetIconExtension(LibraryPreferences.Default.LibraryLocation, uniqueId);
		}

		public bool ExtractIcon(string uniqueId, string filePath)
		{
			return Library.ExtractIcon(LibraryPreferences.Default.LibraryLocation, uniqueId, filePath);
		}

		public bool HasIcon(string uniqueId)
		{
			return Library.HasIcon(LibraryPreferences.Default.LibraryLocation, uniqueId);
		}

		public void RemoveIcon(string uniqueId)
		{
			Library.RemoveIcon(LibraryPreferences.Default.LibraryLocation, uniqueId);
			// Raised at once, although the archive change runs in the background and may not be
			// written yet.
			RaisePropertyChanged(() => LastSavedDateTime);
		}
		
		public void RemoveIcons(IEnumerable<string> uniqueIds)
		{
			Library.RemoveIcons(LibraryPreferences.Default.LibraryLocation, uniqueIds);
			RaisePropertyChanged(() => LastSavedDateTime);
		}
		#endregion
	}
}
