/*
 * Nearest-neighbour variant of the single-column sorter that adds no behaviour and only forwards
 * an optional column width to SingleColumnSorter.
 */
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Plotting.Sorting.Sorters;

[DataContract(Namespace = "http://fabrication.example/xml/plotting")]
[Obfuscation(Exclude = true)]
public class NearestNeighborSingleColumnSorter : SingleColumnSorter
{
    public NearestNeighborSingleColumnSorter()
    {
    }

    public NearestNeighborSingleColumnSorter(PositiveDouble columnWidth) : base(columnWidth)
    {
    }
}
