/*
 * Holds the outcome of opening an order: a canceled flag and the order, both fixed at
 * construction.
 */
namespace Workflow.Orders
{
    public class OpenOrderResult
    {
        public bool Canceled { get; }
        public Order Order { get; }

        public OpenOrderResult(bool canceled, Order order)
        {
            Canceled = canceled;
            Order = order;
        }
    }
}
