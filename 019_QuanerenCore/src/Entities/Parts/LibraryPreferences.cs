/*
 * Holds the user settings for the part library, chiefly where the library file lives, and
 * serializes them as XML in a preferences file under the module's data folder. Default loads that
 * file once, or writes fresh defaults when the file is missing or unreadable; Save overwrites it.
 * Only the library path, compression level and default length units are data members. Changing the
 * location or units raises property changes and events, which LibraryManager and others subscribe
 * to.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Windows;
using Quaneren.Core.IO;

namespace Quaneren.Core.Entities.Parts
{
	[System.Reflection.Obfuscation(Exclude = true)]
	[DataContract(Namespace = "http://quaneren.com/xml/entities/parts")]
	public class LibraryPreferences : ObservableObject
	{
		#region Private Instance Data
		public const string ApplicationDataFolder = "PartLibrary";

		private static LibraryPreferences _default;

		[DataMember(Name = "LibraryLocation")]
		private string _libraryLocation;

		/// <summary>
		/// Not serialized; LibraryLocationInfo builds it lazily, and a location change replaces it.
		/// </summary>
		private FileInfo _libraryLocationInfo;

		[DataMember(Name = "CompressionLevel")]
		private CompressionLevel _compressionLevel;
		
		[DataMember(Name = "DefaultLengthUnits")]
		private LengthUnits _defaultLengthUnits;

		/// <summary>
		/// Not a data member, so after loading it holds the enum's default value until it is set.
		/// </summary>
		private LengthUnits _lengthUnits;
		#endregion
		
		#region Library Preferences Location
		public static string FolderLocation => Constants.QuanerenPatternSmithModuleDataPath(ApplicationDataFolder);
		public static string FileLocation => Path.Combine(FolderLocation, "Part.library.preferences");
		

		private static DataContractSerializer GetSerializer()
		{
			return new DataContractSerializer(typeof(LibraryPreferences), "LibraryPreferences", "http://quaneren.com/xml/entities/parts", null, int.MaxValue, false, true, null, null);
		}

		private static LibraryPreferences LoadPreferences()
		{
			try
			{
				if (File.Exists(FileLocation))
				{
					// A read or deserialize failure is caught below, reported, and replaced by
					// defaults that are written over the file.
					using (var so = FileUtilities.CallabexOpenStream(FileLocation, FileMode.Open, FileAccess.Read))
					{
						return (LibraryPreferences) GetSerializer().ReadObject(so.Stream);
					}
				}
			}
			catch (Exception)
			{
				MessageBox.Show(Properties.Resources.PartLibraryPreferencesLoadError, Properties.Resources.Error);
			}
			var prefs = new LibraryPreferences();
			prefs.Save();
			return prefs;
		}


		public static LibraryPreferences Default => _default ?? (_default = LoadPreferences());


		public void Save()
		{
			try
			{
				// FileMode.Create truncates an existing file, so each save writes the whole
				// object. Failures are reported in a message box, not thrown.
				using (var so = FileUtilities.CallabexOpenStream(FileLocation, FileMode.Create, FileAccess.Write))
				{
					GetSerializer().WriteObject(so.Stream, this);
				}
			}
			catch (Exception)
			{
				MessageBox.Show(string.Format(Properties.Resources.FailedWritingPreferences, FileLocation), Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion

		#region Library Location
		public static string CompanyDocumentsFolder => Constants.QuanerenCommonDocumentsPath;
		public static string DefaultLibraryLocation => Path.Combine(CompanyDocumentsFolder, "Part.library");

		public string LibraryLocation
		{
			
			get
			{
				// A blank or missing stored path falls back to Part.library in the shared
				// documents folder.
				if (!string.IsNullOrWhiteSpace(_libraryLocation)) return _libraryLocation;
				return DefaultLibraryLocation;
			}
			set
			{
				var libLocInfo = new FileInfo(value);
				// Paths to files that do not exist are ignored, with no notification.
				if (!libLocInfo.Exists) return;

				Set(() => LibraryLocation, ref _libraryLocation, value);
				_libraryLocationInfo = libLocInfo;
				RaisePropertyChanged(() => LibraryLocationInfo);
				// LibraryManager reloads the library from the new path on this event. The
				// preferences file is not saved here; callers call Save to persist the path.
				OnLibraryLocationChanged();
			}
		}
	
		public FileInfo LibraryLocationInfo => _libraryLocationInfo ?? (_libraryLocationInfo = new FileInfo(LibraryLocation));

		public event EventHandler LibraryLocationChanged;

		private void OnLibraryLocationChanged()
		{
			LibraryLocationChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Makes the same update as the LibraryLocation setter but returns whether the file
		/// existed. It raises no LibraryLocationChanged, so LibraryManager keeps its loaded
		/// library.
		/// </summary>
		public bool ChangeLibraryLocation(string location)
		{
			if (!File.Exists(location)) return false;

			Set(() => LibraryLocation, ref _libraryLocation, location);
			_libraryLocationInfo = new FileInfo(location);
			RaisePropertyChanged(() => LibraryLocationInfo);
			return true;
		}
		#endregion



		#region Compression Level
		public CompressionLevel CompressionLevel
		{
			get { return _compressionLevel; }
			set { Set(() => CompressionLevel, ref _compressionLevel, value); }
		}
		#endregion

		#region Length Units
		public LengthUnits DefaultLengthUnits
		{
			get { return _defaultLengthUnits; }
			set { Set(() => DefaultLengthUnits, ref _defaultLengthUnits, value); }
		}

		/// <summary>
		/// A session value, separate from the persisted DefaultLengthUnits. Setting it refreshes
		/// the label and tooltip and raises LengthUnitsChanged.
		/// </summary>
		public LengthUnits LengthUnits
		{
			get { return _lengthUnits; }
			set
			{
				Set(() => LengthUnits, ref _lengthUnits, value);
				RaisePropertyChanged(() => LengthUnitsLabel);
				RaisePropertyChanged(() => LengthUnitsToolTip);
				OnLengthUnitsChanged();
			}
		}

		/// <summary>
		/// Maps each known unit to its short label resource; any other value gives an empty string.
		/// </summary>
		public static string UnitsLabelFromUnits(LengthUnits lengthUnits)
		{
			switch (lengthUnits)
			{
				case LengthUnits.Inches:
					return Core.Properties.Units.InchesLabel;
				case LengthUnits.Feet:
					return Core.Properties.Units.FeetLabel;
				case LengthUnits.Yards:
					return Core.Properties.Units.YardsLabel;
				case LengthUnits.Millimeters:
					return Core.Properties.Units.MillimetersLabel;
				case LengthUnits.Centimeters:
					return Core.Properties.Units.CentimetersLabel;
				case LengthUnits.Meters:
					return Core.Properties.Units.MetersLabel;
				default:
					return "";
			}
		}
		public string LengthUnitsLabel => UnitsLabelFromUnits(LengthUnits);

		/// <summary>
		/// Uses the same mapping as UnitsLabelFromUnits, but returns the full unit-name resource.
		/// </summary>
		public static string UnitsToolTipFromUnits(LengthUnits lengthUnits)
		{
			switch (lengthUnits)
			{
				case LengthUnits.Inches:
					return Core.Properties.Units.Inches;
				case LengthUnits.Feet:
					return Core.Properties.Units.Feet;
				case LengthUnits.Yards:
					return Core.Properties.Units.Yards;
				case LengthUnits.Millimeters:
					return Core.Properties.Units.Millimeters;
				case LengthUnits.Centimeters:
					return Core.Properties.Units.Centimeters;
				case LengthUnits.Meters:
					return Core.Properties.Units.Meters;
				default:
					return "";
			}
		}

		public string LengthUnitsToolTip => UnitsToolTipFromUnits(LengthUnits);

		public event EventHandler LengthUnitsChanged;
		private void OnLengthUnitsChanged()
		{
			LengthUnitsChanged?.Invoke(this, new EventArgs());
		}
		#endregion

		#region Convenience Methods
		public LengthConverter LengthConverter => Units.GetUnits(LengthUnits);

		#endregion
	}
}
