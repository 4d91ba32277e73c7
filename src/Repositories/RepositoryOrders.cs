/*
 * Order data access over the store context: it creates, reads, updates and deletes orders, and
 * adds lookups by table and group for grouping and printing. Orders at one table share a GroupId.
 * GetMaxTableGroupId reports both a table's recent and its all-time largest group id, and the
 * printing queries read orders back by status, table and group.
 */
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    /// <summary>
    /// Serves both IRepositoryOrders and the printing lookups of IOrdersDataAccess.
    /// </summary>
    public class RepositoryOrders : IOrdersDataAccess
    {
        private readonly ApplicationDbContext context;

        public RepositoryOrders(ApplicationDbContext context)
        {
            this.context = context;
        }

        public async Task<int> Create(Order order)
        {
            context.Add(order);
            await context.SaveChangesAsync();
            // The database assigns the id, which SaveChangesAsync writes back into the order.
            return order.Id;
        }

        public async Task<List<Order>> GetAll()
        {
            return await context.Orders.OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<Order?> GetById(int id)
        {
            return await context.Orders.FirstOrDefaultAsync(x => x.Id == id);
        }

        public async Task<bool> IfExists(int id)
        {
            return await context.Orders.AsNoTracking().AnyAsync(x => x.Id == id);
        }

        public async Task Update(Order order)
        {
            context.Update(order);
            await context.SaveChangesAsync();
        }

        public async Task Delete(int id)
        {
            // Deletes in the database at once, without SaveChangesAsync and without tracked
            // entities seeing it; an unknown id deletes nothing.
            await context.Orders.Where(x => x.Id == id).ExecuteDeleteAsync();
        }

        /// <summary>
        /// The current group is the table's largest group among its orders of the last
        /// MaxMinutesToIncludeOrderInGroupDuringCreation minutes up to maxTimestampUtc.
        /// </summary>
        public async Task<(long? maxGroupId, long allTimeMaxGroupId)> GetMaxTableGroupId(int numTable, DateTime maxTimestampUtc)
        {
            // Window start: with the constant at N minutes, a maxTimestampUtc of 12:30 looks back
            // to 12:30 minus N, and both ends are inclusive.
            var minTimestampUtc = maxTimestampUtc.AddMinutes(-OrderConstants.MaxMinutesToIncludeOrderInGroupDuringCreation);
            var tableOrders = context.Orders.Where(x => x.numTable == numTable);

            // Null when the table has no orders in the window, since the max of a nullable column
            // over no rows is null.
            var maxGroupId = await tableOrders
                .Where(x => x.timestamp >= minTimestampUtc && x.timestamp <= maxTimestampUtc)
                .MaxAsync(x => x.GroupId);
            var allTimeMaxGroupId = await tableOrders.MaxAsync(x => x.GroupId);

            // A table with no grouped orders at all reports 0 as its all-time max.
            return (maxGroupId, allTimeMaxGroupId.GetValueOrDefault());
        }

        /// <summary>
        /// Counts the orders that share this order's table and group, the order itself included;
        /// returns 0 when the id is unknown.
        /// </summary>
        public async Task<int> GetOrderCountForGroupByOrderId(int orderId)
        {
            var order = await context.Orders.AsNoTracking().FirstOrDefaultAsync(x => x.Id == orderId);
            if (order is null)
                return 0;

            return await context.Orders.CountAsync(x => x.numTable == order.numTable && x.GroupId == order.GroupId);
        }

        public async Task<IEnumerable<Order>> GetOrdersByStatusForPrinting(OrderStatus status, DateTime minDate)
        {
            // Loads orders only, without their details; minDate is inclusive.
            return await context.Orders.Where(x => x.OrderStatus == status && x.timestamp >= minDate).ToListAsync();
        }

        /// <summary>
        /// A null table or group counts as 0, matching the values the printer handler passes for
        /// them.
        /// </summary>
        public async Task<IEnumerable<Order>> GetOrdersByTableAndGroupForPrinting(int numTable, long groupId, OrderStatus status)
        {
            return await context.Orders
                .Include(x => x.OrderDetails).ThenInclude(x => x.OrderDetailModifier)
                .Where(x => (x.numTable ?? 0) == numTable && (x.GroupId ?? 0) == groupId && x.OrderStatus == status)
                .ToListAsync();
        }
    }
}
