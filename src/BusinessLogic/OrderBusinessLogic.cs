/*
 * Saves orders through the order repository and returns each one read back by the id the
 * repository hands out. Creating from separate fields first picks a group id for the table, then
 * builds a requested order stamped with the current UTC time. The wait status reports whether an
 * order's group holds more than one order.
 */
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using Microsoft.AspNetCore.Http;

namespace MenuOnlineFendanix.BusinessLogic
{
    public class OrderBusinessLogic : IOrderBusinessLogic
    {
        private readonly IRepositoryOrders repository;

        public OrderBusinessLogic(IRepositoryOrders repository)
        {
            this.repository = repository;
        }

        public async Task<Order> Create(Order order)
        {
            var id = await repository.Create(order);
            // Reads the order back by its new id, so the caller gets the stored record rather than
            // the object it passed in.
            var orderWithId = await repository.GetById(id);
            return orderWithId;
        }

        public async Task<Order> Create(string clientName, bool takeAway, int numTable, decimal? totalPrice)
        {
            var groupId = await GetGroupIdForNewOrder(numTable);
            var order = new Order
            {
                ClientName = clientName,
                Take_Away = takeAway ? 1 : 0,
                numTable = numTable,
                OrderStatus = OrderStatus.Requested,
                TotalPrice = totalPrice,
                GroupId = groupId,
                timestamp = DateTime.UtcNow
            };

            var id = await repository.Create(order);
            var orderWithId = await repository.GetById(id);
            return orderWithId;
        }

        public async Task<TableWaitStatus> GetWaitStatusForTable(int orderId)
        {
            var orderCount = await repository.GetOrderCountForGroupByOrderId(orderId);
            return new TableWaitStatus
            {
                MustWaitForOthers = orderCount > 1
            };
        }


        private async Task<long> GetGroupIdForNewOrder(int numTable)
        {
            var utcNow = DateTime.UtcNow;
            var (groupId, maxId) = await repository.GetMaxTableGroupId(numTable, utcNow);

            // With no group id from the repository, a new group starts one past maxId; for
            // example, maxId 7 gives group 8.
            return groupId ?? maxId + 1;
        }
    }
}
