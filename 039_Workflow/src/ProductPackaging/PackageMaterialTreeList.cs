using System.Collections.Generic;

namespace Workflow.ProductPackaging
{
    /// <summary>
    /// Material trees dragged or sent together to a destination.
    /// </summary>
    public class PackageMaterialTreeList : List<PackageMaterialTree>
    {
        public PackageMaterialTreeList()
        {
        }

        public PackageMaterialTreeList(IEnumerable<PackageMaterialTree> materialTrees) : base(materialTrees)
        {
        }
    }

    public delegate void MaterialTreesDroppedEvent(PackageDestination destination, IEnumerable<PackageMaterialTree> materialTrees);
}
