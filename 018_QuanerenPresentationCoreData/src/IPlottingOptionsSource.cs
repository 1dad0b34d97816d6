/*
 * Supplies and replaces plot options and signals when the do-not-convey option changes.
 */
using System;
using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPlottingOptionsSource
    {
        PlotOptions GetOptions();
        event EventHandler DoNotConveyChanged;
        void Update(PlotOptions newOptions);
    }
}
