/*
 * Decides whether label printing can be used for a plotter and carries the label printing settings
 * to the caller.
 */
using Quaneren.Core.Plotting.LabelPrinting;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting
{
	public sealed class LabelPrintingPlottingDataSource
	{
		private readonly Plotter _plotter;
		private readonly bool _isLabelPrinterUnlocked;

		public LabelPrintingPlottingDataSource(Plotter plotter, ILabelPrintingSettings settings,
			bool isUnlocked)
		{
			Settings = settings;
			_plotter = plotter;
			_isLabelPrinterUnlocked = isUnlocked;
		}

		public ILabelPrintingSettings Settings { get; }

		/// <summary>
		/// Both the unlock flag given at construction and the plotter's own EnableLabelPrinter
		/// setting must be true.
		/// </summary>
		public bool CanUseLabelPrinter() => _isLabelPrinterUnlocked && _plotter.EnableLabelPrinter;
	}
}
