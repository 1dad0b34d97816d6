using System.Collections.Generic;
using System.IO;

namespace Quaneren.Plotting.UI.Log
{
	/// <summary>
	/// Writes the plot log of a job to a file; the last plot's log is kept together with a few
	/// earlier ones (LastPlot.log, LastPlot.1.log, ...).
	/// </summary>
	public static class PlotLogUtilities
	{
		/// <summary>
		/// How many earlier logs are kept next to the last one.
		/// </summary>
		public const int KeptLogCount = 5;

		/// <summary>
		/// Creates the folder of the last plot log when it does not exist.
		/// </summary>
		public static void CheckLastPlotLogFolderPath()
		{
			var folder = Path.GetDirectoryName(Plotting.Constants.LastPlotLogPath);

			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
		}

		/// <summary>
		/// Shifts LastPlot.log to LastPlot.1.log, LastPlot.1.log to LastPlot.2.log and so on; the
		/// oldest beyond KeptLogCount is deleted.
		/// </summary>
		public static void RotateLogs()
		{
			var path = Plotting.Constants.LastPlotLogPath;

			var oldest = GetRotatedLogPath(path, KeptLogCount);
			if (File.Exists(oldest))
			{
				File.Delete(oldest);
			}

			for (var index = KeptLogCount - 1; index >= 1; index--)
			{
				var source = GetRotatedLogPath(path, index);
				if (File.Exists(source))
				{
					File.Move(source, GetRotatedLogPath(path, index + 1));
				}
			}

			if (File.Exists(path))
			{
				File.Move(path, GetRotatedLogPath(path, 1));
			}
		}

		public static string GetRotatedLogPath(string path, int index)
		{
			var folder = Path.GetDirectoryName(path) ?? string.Empty;
			return Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(path)}.{index}{Path.GetExtension(path)}");
		}

		/// <summary>
		/// Writes one line per log entry, replacing any file already at the path.
		/// </summary>
		public static void WritePlotLogToFile(string path, IEnumerable<string> log)
		{
			File.WriteAllLines(path, log);
		}
	}
}
