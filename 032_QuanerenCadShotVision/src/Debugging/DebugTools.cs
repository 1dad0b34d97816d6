/*
 * Supplies lazily created commands that a debug ribbon can bind to. Two of them act on the static
 * SharpDX Configuration.EnableObjectTracking flag: one flips it and one writes and opens a report
 * of live SharpDX objects. The report command can only run while tracking is on. The others toggle
 * the spatial grid on the editor passed in and open the theme control dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using Quaneren.Core;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Presentation;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.ThemeEditor;
using Quaneren.Presentation.Core.ThemeEditor.Testing;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using SharpDX.Diagnostics;

namespace Quaneren.CadShotVision.Debugging
{
	/// <summary>
	/// Raises property-change notifications so a bound toggle follows the tracking flag.
	/// </summary>
	public class DebugTools : ObservableObject
	{
		private readonly CadShotEditor _editor;
		private RelayCommand _toggleObjectTrackingCommand;
		private RelayCommand _showObjectTrackingReportCommand;
		private RelayCommand _toggleSpatialGridCommand;
		private RelayCommand _showThemeEditorCommand;

		/// <summary>
		/// Initializes a new instance of the <see cref="DebugTools" /> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		public DebugTools(CadShotEditor editor)
		{
			_editor = editor;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is object tracking.
		/// </summary>
		/// <value><c>true</c> if this instance is object tracking; otherwise, <c>false</c>.</value>
		public bool IsObjectTracking { get { return Configuration.EnableObjectTracking; } }

		/// <summary>
		/// Raises the change for IsObjectTracking because that property only reads the static flag,
		/// and bindings would not otherwise see the new value.
		/// </summary>
		private void ToggleObjectTracking()
		{
			Configuration.EnableObjectTracking = !Configuration.EnableObjectTracking;
			RaisePropertyChanged(() => IsObjectTracking);
		}

		public RelayCommand ToggleObjectTrackingCommand
		{
			get { return _toggleObjectTrackingCommand ?? (_toggleObjectTrackingCommand = new RelayCommand(ToggleObjectTracking)); }
		}

		/// <summary>
		/// Inserts a newline and the padding after every full run of lineLength characters; for
		/// example, 170 characters with length 80 and two-space padding become 80 characters, then
		/// two spaces plus 80, then two spaces plus the last 10.
		/// </summary>
		private static string SpliceText(string text, int lineLength, string padding)
		{
			return Regex.Replace(text, "(.{" + lineLength + "})", "$1" + Environment.NewLine + padding);
		}

		/// <summary>
		/// Returns without writing anything while tracking is off, matching the command's
		/// CanExecute.
		/// </summary>
		private static void ShowObjectTrackingReport()
		{
			if (!Configuration.EnableObjectTracking)
				return;

			string dash = new string('─', 80);
			// Passing false overwrites any earlier report instead of appending to it.
			using (StreamWriter writer = new StreamWriter(ApplicationContainer.ObjectTrackingReportFile, false))
			{
				writer.WriteLine(string.Empty);
				writer.WriteLine("SharpDX Object Tracking Report");
				writer.WriteLine(dash);

				writer.WriteLine("");
				writer.WriteLine(SpliceText("* There will always be a SharpDX.Direct2D1.Factory active until the application exits. This is only true after the first project has been loaded.", 80, "  "));
				writer.WriteLine("");
				writer.WriteLine(SpliceText("* If there are more objects then the SharpDX.Direct2D1.Factory after all projects have been closed, then there is a possible memory leak. Sometimes not all objects are disposed right away so run " +
				                            "garbage collection and generate report again.", 80, "  "));
				writer.WriteLine("");
				writer.WriteLine(dash);
				writer.WriteLine("");

				writer.WriteLine(ObjectTracker.ReportActiveObjects());
			}

			// The report is opened only after the using block has closed the writer, so the full
			// text is on disk when it is opened.
			ProcessStartInfo startInfo = new ProcessStartInfo {FileName = ApplicationContainer.ObjectTrackingReportFile};
			Process.Start(startInfo);
		}

		/// <summary>
		/// RelayCommand uses this as CanExecute, so the report command is disabled while tracking
		/// is off.
		/// </summary>
		private static bool CanShowObjectTrackingReport()
		{
			return Configuration.EnableObjectTracking;
		}

		public RelayCommand ShowObjectTrackingReportCommand
		{
			get { return _showObjectTrackingReportCommand ?? (_showObjectTrackingReportCommand = new RelayCommand(ShowObjectTrackingReport, CanShowObjectTrackingReport)); }
		}

		private void ToggleSpatialGrid()
		{
			// Relies on the editor passed to the constructor; a null editor would fail only when
			// this command runs.
			_editor.ToggleSpatialGridRendering();
		}

		public RelayCommand ToggleSpatialGridCommand
		{
			get { return _toggleSpatialGridCommand ?? (_toggleSpatialGridCommand = new RelayCommand(ToggleSpatialGrid)); }
		}

		public RelayCommand ShowThemeControlsCommand
		{
			get
			{
				return _showThemeEditorCommand
					?? (_showThemeEditorCommand = new RelayCommand(ShowThemeEditor));
			}
		}

		private void ShowThemeEditor()
		{
			// Opens the theme control dialog, passing null as its argument.
			ControlDialog.ShowDialog(null);
		}
	}
}
