namespace Workflow.Orders.Interfaces
{
    /// <summary>
    /// The orders tab, as its orders see it.
    /// </summary>
    public interface IOrders
    {
        void RemoveOrder(Order order);

        void RefreshOrder(Order order);

        void OrderValidityChanged();
    }
}
