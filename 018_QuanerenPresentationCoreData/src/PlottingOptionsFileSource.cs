/*
 * Loads plot options from an XML file in an app-data folder, caches them and writes them back on
 * update. The cache is cleared whenever SettingsManager reports changed plotting options, so the
 * next GetOptions rereads the file.
 */
using System;
using System.IO;

using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data {
	public class PlottingOptionsFileSource : IPlottingOptionsSource {
		public static readonly PlotOptions DefaultPlotOptions = new PlotOptions();
		public const string FileName = "plottingoptions.xml";

		private PlotOptions _plotOptions;
		private readonly string _appDataDir;

		public PlottingOptionsFileSource(string appDataDir) {
			_appDataDir = appDataDir ?? Constants.QuanerenPatternSmithDataPath;
			SettingsManager.PlottingOptionsChanged += SettingsManager_OnPlottingOptionsChanged;
		}

		private void SettingsManager_OnPlottingOptionsChanged(object sender, EventArgs e) {
			_plotOptions = null;
		}

		private string XmlFileName => Path.Combine(_appDataDir, FileName);

		public PlotOptions GetOptions() {
			if (_plotOptions != null)
				return _plotOptions;

			var isFileExist = File.Exists(XmlFileName);
			if (isFileExist) {
				try {
					// A read failure of any kind deletes the file and falls back to the shared
					// default instance; since the file existed, it is not rewritten in this call.
					_plotOptions = Operations.Read<PlotOptions>(XmlFileName);
				} catch (Exception) {
					_plotOptions = null;
					FileUtilities.DeleteFile(XmlFileName);
				}
			}

			if (_plotOptions == null) {
				_plotOptions = DefaultPlotOptions;
			}

			if (!isFileExist)
				Update(_plotOptions);

			return _plotOptions;
		}

		public event EventHandler DoNotConveyChanged;

		private void OnDoNotConveyChanged() {
			DoNotConveyChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Update(PlotOptions newOptions) {
			// Computed before the cache is replaced: with both values present only the
			// DoNotAdvanceConveyer flags are compared, otherwise any change of reference counts,
			// so setting options when none were cached raises the event.
			var isDoNotAdvanceChanged = _plotOptions != newOptions;
			if (_plotOptions != null && newOptions != null) {
				isDoNotAdvanceChanged = _plotOptions.DoNotAdvanceConveyer != newOptions.DoNotAdvanceConveyer;
			}

			try {
				_plotOptions = newOptions;
				if (!Directory.Exists(_appDataDir))
					CommonFolderAccess.CreateAppDataFolder(_appDataDir, "");
				Operations.Write(newOptions, XmlFileName);
			} catch (Exception) {
			}

			if (isDoNotAdvanceChanged)
				OnDoNotConveyChanged();
		}
	}
}
