/*
 * Runs the nearest-neighbour single-column sort with a column width of double.MaxValue, so no
 * finite pass width can exceed one column.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

using System.Runtime.Serialization;
using System.Reflection;
using Quaneren.Core.Nesting.Pattern;

namespace Quaneren.Core.Plotting.Sorting.Sorters
{
    [DataContract(Namespace = "http://fabrication.example/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public class NearestNeighborSorter : SorterBase
    {
        public override TablePass<Entity> Sort(TablePass<Figure> passComponent, Point2d startPoint, ToolMap toolMap)
        {
            // A new sorter is built on every call, so no state carries over between passes.
            var singleColumnSorter = new NearestNeighborSingleColumnSorter(new PositiveDouble(double.MaxValue));
            return singleColumnSorter.Sort(passComponent, startPoint, toolMap);
        }
    }
}
