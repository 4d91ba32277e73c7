/*
 * Contract that returns product detail rows for analytics within a date range given by from and to
 * values.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IDashboardDataAccess
    {
        Task<IEnumerable<ProductDetailForAnalytics>> GetProductDetails(DateTime from, DateTime to);
    }
}
