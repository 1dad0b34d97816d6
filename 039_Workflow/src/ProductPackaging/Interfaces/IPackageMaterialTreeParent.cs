namespace Workflow.ProductPackaging.Interfaces
{
    /// <summary>
    /// The package tab, as its material trees see it.
    /// </summary>
    public interface IPackageMaterialTreeParent
    {
        PackageMaterialTreeList SelectedMaterialTrees { get; }

        void RecallMaterialTree(PackageMaterialTree materialTree);

        void RemoveMaterialTree(PackageMaterialTree materialTree);
    }
}
