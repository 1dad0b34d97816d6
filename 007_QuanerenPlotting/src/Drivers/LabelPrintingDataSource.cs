/*
 * Bundles the plotter, nest, project and job options passed with each batch to EnqueueLabels, from
 * which LabelPrinterMonitor reads group names, material, nest details, custom data and the plotter
 * name.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.Drivers
{
    public sealed class LabelPrintingDataSource
    {
        public LabelPrintingDataSource(QuanerenRectangularPlotter plotter, Nest nest, Project project, IJobOptions jobOptions)
        {
            Plotter = plotter;
            Nest = nest;
            Project = project;
            JobOptions = jobOptions;
        }

        public QuanerenRectangularPlotter Plotter { get; }
        public Nest Nest { get; }
        public Project Project { get; }
        public IJobOptions JobOptions { get; }
    }
}
