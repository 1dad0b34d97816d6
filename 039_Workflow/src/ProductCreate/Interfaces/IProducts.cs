using Quaneren.Presentation.Core.Data;

namespace Workflow.ProductCreate.Interfaces
{
    /// <summary>
    /// The products tab, as its products and tag filters see it.
    /// </summary>
    public interface IProducts
    {
        IToolCollectionSource ToolCollectionSource { get; }

        Product CurrentProduct { get; }

        void SetCurrentProduct(Product current, Mode mode);

        void FilterChanged(ProductsFilter filter);

        void RemoveProductTag(ProductsFilter filter);
    }
}
