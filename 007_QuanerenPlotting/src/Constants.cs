/*
 * Builds the plotting module's file-system paths for the device pool, logs and the projection
 * image archive under the common application data folder. Each property recomputes its path on
 * every read by calling QuanerenPlottingModuleDataPath again.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using System;
using System.IO;

// ReSharper disable InconsistentNaming

namespace Quaneren.Plotting
{
	public static class Constants
	{
		public const string ModuleName = "Plotting";

		// internal constants
		public const string ProjectionImageExtension = ".png";
		public const string DevicesSettingsName = "Devices.xml";

        public static string PlottingCommonApplicationDataPath => QuanerenPlottingModuleDataPath();

		public static string DevicePoolPath => Path.Combine(PlottingCommonApplicationDataPath, DevicesSettingsName);

		public static string LogPath => Core.Constants.QuanerenCommonLogPath;

		public static string LastPlotLogPath => Path.Combine(LogPath, "LastPlot.log");

		public static string ProjectionImageArchivePath => QuanerenPlottingModuleDataPath("NestImageArchive");

		/// <summary>
		/// Delegates folder creation to CommonFolderAccess; if that throws, it falls back to the
		/// existing module folder, then to the shared Quaneren data folder, and finally to the
		/// common documents folder. A subModuleName is honoured only on the first path, so the
		/// fallbacks ignore it.
		/// </summary>
		public static string QuanerenPlottingModuleDataPath(string subModuleName = "")
		{
			try
			{
				return CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, "Quaneren", ModuleName, subModuleName, "");
			}
			catch (Exception)
			{
				string plottingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaneren", ModuleName);
				if (Directory.Exists(plottingPath))
					return plottingPath;
				if (Directory.Exists(Core.Constants.QuanerenCommonApplicationDataPath))
					return Core.Constants.QuanerenCommonApplicationDataPath;
				return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
			}
		}
	}
}
