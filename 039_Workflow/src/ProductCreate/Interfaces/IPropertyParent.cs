using Workflow.Data.Configuration;
using Workflow.ProductCreate.Properties;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// Owner of product properties: the product, a material or a pattern. Properties read their
    /// column choices from it and report their changes to it.
    /// </summary>
    public interface IPropertyParent
    {
        ColumnConfiguration GetColumnConfiguration();

        void OnChangesMade();

        void OnPropertyChanged(Property property, PropertyChangedType changedType);
    }
}
