/*
 * Declares the asynchronous order contract: creating an order from client and table details, and
 * reading a wait status by order id.
 */
using System.Threading.Tasks;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.BusinessLogic;

public interface IOrderBusinessLogic
{
    public Task<Order> Create(string? clientName, bool takeAway, int numTable, decimal? totalPrice);

    public Task<TableWaitStatus> GetWaitStatusForTable(int orderId);
}
