/*
 * Contract that asynchronously creates one order-details record and returns an integer from the
 * store.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryOrderDetails
    {
        Task<int> Create(OrderDetails orderDetails);
    }
}
