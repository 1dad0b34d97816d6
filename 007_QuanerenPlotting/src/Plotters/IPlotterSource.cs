/*
 * Contract for a source that can replace one Plotter with another.
 */
namespace Quaneren.Plotting.Plotters
{
    public interface IPlotterSource
    {
        void ReplacePlotter(Plotter oldPlotter, Plotter newPlotter);
    }
}
