/*
 * Holds plotters as a set that is serialized by collection data contract, so adding a plotter
 * already present has no effect.
 */
namespace Quaneren.Plotting.Plotters
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [CollectionDataContract(Name = "Plotters", Namespace = "http://quaneren.com/xml/plotting")]
    public class PlotterCollection : HashSet<Plotter>
    {
        public PlotterCollection() { }

        public PlotterCollection(IEnumerable<Plotter> plotters) : base(plotters) { }
    }
}
