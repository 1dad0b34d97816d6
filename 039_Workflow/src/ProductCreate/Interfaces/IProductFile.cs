using System.Collections.Generic;
using Quaneren.Presentation.Core.Controls;
using Workflow.ProductCreate.Properties;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// A project file of a material, as its patterns and nests see it.
    /// </summary>
    public interface IProductFile : IUniformPatternImageDataSource, IUniformNestImageDataSource
    {
        string GetFullPath();

        string GetRelativePath();

        string GetFileName();

        IProductMaterial GetParent();

        IEnumerable<Property> GetProperties();

        void OnChangesMade();
    }
}
