/*
 * Gives the product's materials, files and properties a way back to the product being edited. They
 * report pattern, nest, file and current-nest changes to it, and they ask for the patterns or
 * nests that other materials take from a file. Material names are checked for uniqueness through
 * it too.
 */
using System.Collections.Generic;
using Quaneren.Core.Plotting;
using Workflow.Data.Product;
using Workflow.ProductCreate.Properties;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// The product being edited, as its materials, files and properties see it.
    /// </summary>
    public interface IProduct : IPropertyParent
    {
        ProductType ProductType { get; }

        ToolCollection ToolCollection { get; }

        IProductMaterial GetCurrentMaterial();

        List<PatternInfo> GetFilePatternsFromOtherMaterials(string filePath);

        List<NestInfo> GetFileNestsFromOtherMaterials(string filePath);

        void PatternSelectionChanged();

        void NestSelectionChanged();

        void OnFilesCollectionChanged();

        void CurrentNestChanged();

        void RemoveProperty(Property property);

        void ToggleBin();

        string CheckNewMaterialNameUniqueness(string proposedName, Material skipMaterial);
    }
}
