/*
 * Job options: a read-only list of custom string pairs, and a method that derives a maximum
 * acceleration from a given one.
 */
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Plotting
{
    public interface IJobOptions
    {
        IReadOnlyList<KeyValuePair<string, string>> CustomData { get; }

        double GetMaximumPlotterAcceleration(double plotterAcceleration);
    }
}
