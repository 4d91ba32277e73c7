/*
 * Asynchronous order repository contract: create, list, fetch, check existence, update and delete
 * by integer id, plus two table-group lookups.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryOrders
    {
        Task<int> Create(Order order);        
        Task<List<Order>> GetAll();
        Task<Order?> GetById(int id);
        Task<bool> IfExists(int id);
        Task Update(Order order);
        Task Delete(int id);
        /// <summary>
        /// Returns a pair for the table: a nullable maximum group id limited by the UTC timestamp,
        /// and a non-nullable all-time maximum group id.
        /// </summary>
        Task<(long? maxGroupId, long allTimeMaxGroupId)> GetMaxTableGroupId(int numTable, DateTime maxTimestampUtc);
        Task<int> GetOrderCountForGroupByOrderId(int orderId);
    }
}
