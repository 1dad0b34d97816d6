/*
 * Reads and writes CAD-SHOT Mobile settings in one section of the CAD-SHOT ini file, and turns
 * missing or empty entries into defaults.
 */
using Quaneren.Core.IO;

namespace Quaneren.Common.UI.CadShotMobile
{
	public static class CadShotMobileIniFileUtility
	{
		#region Type Definitions

		public const string IniSectionName = "PatternSmith";
		public const string OutputDirectoryEntryName = "OutputDir";
		public const string DxfOutputDirectoryEntryName = "DxfOutputDir";
		public const string ServerDirectoryEntryName = "CadShotServerDir";
		public const string OutputAsDxfEntryName = "OutputAsDxf";
		public const string ServerVersionEntryName = "ServerVerNumber";

		#endregion

		#region Internal Properties

		/// <summary>
		/// A new IniFile is created on every access, so each read sees the file's current contents
		/// and nothing is cached.
		/// </summary>
		private static IniFile IniFile => new IniFile( CadShotMobileConstants.CadShotIniFilePath );

		#endregion

		#region Public Methods

		public static string OutputDirectory
		{
			get
			{
				string result = IniFile.Read( OutputDirectoryEntryName, IniSectionName );
				// A missing or empty entry falls back to the common documents path.
				if ( string.IsNullOrEmpty( result ) )
				{
					result = CadShotMobileConstants.CadShotCommonDocumentsPath;
				}
				return result;
			}
			set => IniFile.Write( OutputDirectoryEntryName, value, IniSectionName );
		}

		public static string DxfOutputDirectory
		{
			get
			{
				string result = IniFile.Read( DxfOutputDirectoryEntryName, IniSectionName );
				if ( string.IsNullOrEmpty( result ) )
				{
					// Null from a missing entry is normalised to an empty string, with no path
					// fallback.
					result = "";
				}
				return result;
			}
			set => IniFile.Write( DxfOutputDirectoryEntryName, value, IniSectionName );
		}

		public static bool OutputAsDxf
		{
			get
			{
				string result = IniFile.Read( OutputAsDxfEntryName, IniSectionName );
				// Only the exact text "1" reads as true, so "0", "true" or any other value reads
				// as false; this matches the 1/0 format the setter writes.
				return !string.IsNullOrEmpty( result ) && result.Equals( "1" );
			}
			set => IniFile.Write( OutputAsDxfEntryName, value ? "1" : "0", IniSectionName );
		}

		#endregion
	}
}
