/*
 * Contract for asynchronously recording business-intelligence statistics built from a given
 * order's details.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories.BusinessIntelligence
{
    public interface IBIDataAccess
    {
        Task CreateOrderDetailsStatistics(Order order);
    }
}
