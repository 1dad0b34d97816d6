using Workflow.Orders.Product;

namespace Workflow.Orders.Interfaces
{
    /// <summary>
    /// An open order, as its product orders see it.
    /// </summary>
    public interface IOrder
    {
        void RemoveProduct(ProductOrder product);

        void ProductValidityChanged();
    }
}
