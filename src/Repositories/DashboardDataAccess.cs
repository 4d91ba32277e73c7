/*
 * Reads order-line rows for analytics with Dapper over the Entity Framework context's connection:
 * one row per order detail whose order falls in a date range.
 */
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories;

internal class DashboardDataAccess: IDashboardDataAccess
{
    private readonly ApplicationDbContext dbContext;

    public DashboardDataAccess(ApplicationDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    public Task<IEnumerable<ProductDetailForAnalytics>> GetProductDetails(DateTime from, DateTime to)
    {
        // BETWEEN includes both ends, so orders stamped exactly at from or to are returned. A null
        // Quantity is reported as 1.
        return dbContext.Database.GetDbConnection()
            .QueryAsync<ProductDetailForAnalytics>(
                @"SELECT ProductName, Price as UnitPrice, isnull(Quantity,1) as Quantity,[Orders].[timestamp] as OrderDate FROM [OrderDetails]
join [Orders] on Orders.Id = OrderDetails.OrderId

WHERE [Orders].[timestamp] BETWEEN @From AND @To", new { From = from, To = to });
    }
}
