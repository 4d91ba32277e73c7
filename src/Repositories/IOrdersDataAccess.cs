/*
 * Order data access that extends IRepositoryOrders with two printing queries: orders filtered by
 * status and a minimum date, and orders for one table and group in a given status.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IOrdersDataAccess : IRepositoryOrders
    {
        Task<IEnumerable<Order>> GetOrdersByStatusForPrinting(OrderStatus status, DateTime minDate);

        Task<IEnumerable<Order>> GetOrdersByTableAndGroupForPrinting(int numTable, long groupId, OrderStatus status);
    }
}
