using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using Quaneren.Core.IO;
using Quaneren.Core.Properties;
using GalaSoft.MvvmLight;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
	/// <summary>
	/// Contains preferences for the Material Library.
	/// </summary>
	[Obfuscation(Exclude = true)]
	[DataContract(Namespace = "http://quaneren.com/xml/nesting/MaterialLibrary")]
	public class MaterialLibraryPreferences : ObservableObject
	{
		/// <summary>
		/// File name of the preferences, stored in FolderLocation.
		/// </summary>
		public const string FileName = "Material.library.preferences";
		public const string DefaultLibraryFileName = "Material.library";
		static MaterialLibraryPreferences _default;

		public static string FolderLocation
		{
			get
			{
				try
				{
					// Falls back to the common documents folder if the data directory can't be
					// created or read.
					Constants.CreateQuanerenDataDirectory();
					return Constants.QuanerenCommonApplicationDataPath;
				}
				catch (Exception)
				{
					return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
				}
			}
		}

		public static string FileLocation => Path.Combine(FolderLocation, FileName);

		private static DataContractSerializer GetSerializer()
		{
			// The root name and namespace must match the DataContract so that existing files keep
			// loading. maxItemsInObjectGraph is int.MaxValue, extension data is kept, and object
			// references are preserved.
			return new DataContractSerializer(typeof(MaterialLibraryPreferences), "LibraryPreferences", "http://quaneren.com/xml/nesting/MaterialLibrary", null, int.MaxValue, false, true, null, null);
		}

		private static MaterialLibraryPreferences LoadPreferences()
		{
			try
			{
				if (File.Exists(FileLocation))
				{
					using (var file = FileUtilities.CallabexOpenStream(FileLocation, FileMode.Open, FileAccess.Read))
					{
						var serializer = GetSerializer();

						return (MaterialLibraryPreferences)serializer.ReadObject(file.Stream);
					}
				}
			}
			catch (Exception)
			{
				// A corrupt or unreadable file falls through to defaults, which then overwrite it
				// on disk. This message box is skipped in SilentMode.
				if (!SilentMode)
					MessageBox.Show(Resources.LibraryPreferencesLoadFailedError, Resources.ErrorTitle);
			}

			// Create and save the preferences since they don't exist
			var result = new MaterialLibraryPreferences();
			result.Save();
			return result;
		}

		/// <summary>
		/// Lazily loads the preferences once per process. No locking is used.
		/// </summary>
		public static MaterialLibraryPreferences Default => _default = _default ?? LoadPreferences();

		public void Save()
		{
			try
			{
				using (var file = FileUtilities.CallabexOpenStream(FileLocation, FileMode.Create, FileAccess.Write))
				{
					var serializer = GetSerializer();
					serializer.WriteObject(file.Stream, this);
				}
			}
			catch (Exception)
			{
				if (!SilentMode)
					MessageBox.Show(string.Format(Resources.FailedSavingPreferenceTo, FileLocation), Resources.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		public static string DefaultLibraryFolder => Constants.QuanerenCommonDocumentsPath;
		public static string DefaultLibraryLocation => Path.Combine(DefaultLibraryFolder, DefaultLibraryFileName);

		public string LibraryLocation
		{
			get
			{
				// A blank or missing stored path falls back to the default library file.
				if (!string.IsNullOrWhiteSpace(_libraryLocation))
					return _libraryLocation;
				return DefaultLibraryLocation;
			}

			set
			{
				var fileInfo = new FileInfo(value);
				// A path that doesn't exist is ignored with no error and no event.
				if (!fileInfo.Exists)
					return;

				Set(() => LibraryLocation, ref _libraryLocation, value);
				_libraryLocationInfo = fileInfo;
				RaisePropertyChanged(() => LibraryLocationInfo);
				// LibraryManager listens to this event and reloads the library.
				OnLibraryLocationChanged();
			}
		}

		[DataMember(Name = "LibraryLocation")] private string _libraryLocation;
		private FileInfo _libraryLocationInfo;

		/// <summary>
		/// This can be placed in a testing thread to disable end user messagebox display.
		/// </summary>
		public static bool SilentMode { get; set; }

		public FileInfo LibraryLocationInfo => _libraryLocationInfo ?? (_libraryLocationInfo = new FileInfo(LibraryLocation));

		public event EventHandler LibraryLocationChanged;

		/// <summary>
		/// Raises the <see cref="LibraryLocationChanged"/> event.
		/// </summary>
		private void OnLibraryLocationChanged()
		{
			LibraryLocationChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Like the LibraryLocation setter, but it raises no LibraryLocationChanged, so the loaded
		/// library is not reloaded. Returns false if the file is missing.
		/// </summary>
		public bool ChangeLibraryLocation(string location)
		{
			if (!File.Exists(location))
				return false;

			Set(() => LibraryLocation, ref _libraryLocation, location);
			_libraryLocationInfo = new FileInfo(location);
			RaisePropertyChanged(() => LibraryLocationInfo);
			return true;
		}

		/// <summary> The compression level to save material libraries with.</summary>
		[DataMember(Name = "CompressionLevel")] private CompressionLevel _compressionLevel;

		public CompressionLevel CompressionLevel
		{
			get => _compressionLevel;
			set => Set(() => CompressionLevel, ref _compressionLevel, value);
		}

		/// <summary> The sort by setting for the material library tree or list.</summary>
		[DataMember(Name = "SortBy")] private SortBy _sortBy;
		
		public SortBy SortBy
		{
			get => _sortBy;
			set
			{
				// The event is raised and the file saved even when the value is unchanged.
				Set(() => SortBy, ref _sortBy, value);
				OnSortByChanged();
				// Each sort change writes the preferences file straight away.
				Save();
			}
		}

		public event EventHandler SortByChanged;

		/// <summary>
		/// Raises the <see cref="SortByChanged"/> event.
		/// </summary>
		private void OnSortByChanged()
		{
			SortByChanged?.Invoke(this, new EventArgs());
		}

		/// <summary> The sort order setting for the material library tree or list.</summary>
		[DataMember(Name = "SortOrder")] private SortOrder _sortOrder;

		public SortOrder SortOrder
		{
			get { return _sortOrder; }
			set
			{
				Set(() => SortOrder, ref _sortOrder, value);
				OnSortOrderChanged();
				Save();
			}
		}

		public event EventHandler SortOrderChanged;

		/// <summary>
		/// Raises the <see cref="SortOrderChanged"/> event.
		/// </summary>
		private void OnSortOrderChanged()
		{
			SortOrderChanged?.Invoke(this, new EventArgs());
		}
	}

}
