/*
 * Turns pending orders into a printer job, one table and group at a time. Each call finds the
 * oldest order still in Requested status within the time window. It then gathers the Requested
 * orders that the repository returns for the same table number and group, and passes that
 * collection to the printer logic registered for the requested printer type. When that logic
 * returns bytes, order statistics are recorded and each order moves to Printing, so later calls no
 * longer select them.
 */
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using MenuOnlineFendanix.Repositories.BusinessIntelligence;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;

namespace MenuOnlineFendanix.BusinessLogic
{
    public class PrinterBusinessLogicHandler
    {
        private readonly IBIDataAccess bIDataAccess;
        private readonly IOrdersDataAccess ordersDataAccess;
        private readonly ApplicationDbContext dbContext;
        /// <summary>
        /// Keyed by each implementation's SupportedPrinterType and built once in the constructor.
        /// </summary>
        private Dictionary<PrinterType, IPrinterBusinessLogic> printerBusinessLogics;

        public PrinterBusinessLogicHandler(IEnumerable<IPrinterBusinessLogic> printerBusinessLogics,
            IBIDataAccess bIDataAccess, IOrdersDataAccess ordersDataAccess,
            ApplicationDbContext dbContext)
        {
            // ToDictionary throws ArgumentException if two registered implementations report the
            // same printer type, so each type can have only one printer logic.
            this.printerBusinessLogics = printerBusinessLogics.ToDictionary(p => p.SupportedPrinterType, p => p);
            this.bIDataAccess = bIDataAccess;
            this.ordersDataAccess = ordersDataAccess;
            this.dbContext = dbContext;
        }

        public async Task<byte[]> GetNextPrintJobIfAvailable(PrinterType printerType)
        {
            // An unknown printer type fails here, before any database query runs.
            printerBusinessLogics.TryGetValue(printerType, out IPrinterBusinessLogic? printerBusinessLogic);
            if (printerBusinessLogic is null)
                throw new NotSupportedException($"Printer type {printerType} is not supported.");

            OrderCollection nextOrders = await GetNextOrdersToPrintForTable();

            // With no pending order in the window the caller gets null rather than an empty array,
            // and nothing is saved.
            if (!nextOrders.HasOrders)
                return null;

            var result = await printerBusinessLogic.GetNextPrinterCommands(nextOrders);

            // A null result leaves the orders in Requested status, so the same table and group are
            // selected again on the next call.
            if (result is not null)
            {
                // SAVE STATISTICS WHEN PROCESSING PRINTING JOB
                foreach (var processedOrder in nextOrders.Orders)
                {
                    // Statistics are written and saved before the status change, one order at a
                    // time, so an exception partway through leaves earlier orders marked Printing
                    // and later ones still Requested.
                    await this.bIDataAccess.CreateOrderDetailsStatistics(processedOrder);
                    this.dbContext.SaveChanges();

                    // MARK ORDERS AS PRINTING only if result is not null
                    processedOrder.OrderStatus = OrderStatus.Printing;
                    await this.ordersDataAccess.Update(processedOrder);
                }
            }

            return result;
        }

        private async Task<Order?> GetNextOrderToPrint()
        {
            var minDate = GetMinimumDateForNextOrder();
            var orders = await ordersDataAccess.GetOrdersByStatusForPrinting(OrderStatus.Requested, minDate);

            var nextOrder = orders.OrderBy(o => o.timestamp).FirstOrDefault();
            return nextOrder;
        }

        private async Task<OrderCollection> GetNextOrdersToPrintForTable()
        {
            var minDate = GetMinimumDateForNextOrder();
            var result = new OrderCollection();
            var pendingOrders = await ordersDataAccess.GetOrdersByStatusForPrinting(OrderStatus.Requested, minDate);

            // The oldest pending order decides which table and group print next; with orders at
            // 12:00 for table 3 and 12:05 for table 5, table 3 is chosen.
            var nextOrder = pendingOrders.OrderBy(o => o.timestamp).FirstOrDefault();

            if (nextOrder is null)
                return result;

            // A missing table number or group id becomes 0 through GetValueOrDefault before the
            // second query runs.
            result.SetOrders(await ordersDataAccess
                .GetOrdersByTableAndGroupForPrinting(nextOrder.numTable.GetValueOrDefault(), nextOrder.GroupId.GetValueOrDefault(),
                OrderStatus.Requested));

            return result;
        }

        private DateTime GetMinimumDateForNextOrder()
        {
            // Orders older than two hours are ignored.
            return DateTime.UtcNow.AddHours(OrderConstants.ProcessableOrderHoursOffset);
        }
    }
}
