/*
 * Loads product sale details for a six-month window and sums the unit prices of today's lines and
 * of yesterday's lines up to the current time. It then returns a fixed list of five anonymous
 * dashboard cards whose values come from those two sums. The data access object is the only
 * dependency and the only source of data. Nothing is cached, so each call queries the repository
 * again and reads the clock again.
 */
using MenuOnlineFendanix.DTOs.Dashboard;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;

namespace MenuOnlineFendanix.BusinessLogic;

public class DashboardBusinessLogic
{
    /// <summary>
    /// Injected data source; GetAll makes exactly one call on it per request.
    /// </summary>
    private readonly IDashboardDataAccess dashboardDataAccess;

    public DashboardBusinessLogic(IDashboardDataAccess dashboardDataAccess)
    {
        this.dashboardDataAccess = dashboardDataAccess;

    }

    /// <summary>
    /// The result is typed List&lt;object&gt; because each card is its own anonymous type, since
    /// the Comparison members differ in type from card to card.
    /// </summary>
    public async Task<List<object>> GetAll()
    {
        // The window runs from six months back to five minutes past the current server time, so
        // lines stamped slightly ahead of the clock still land in today's total.
        var productDetails = await dashboardDataAccess.GetProductDetails(DateTime.Now.AddMonths(-6), DateTime.Now.AddMinutes(5));
        // Day, month and year are each compared with a separate DateTime.Now read. For example, at
        // 14:30 a line at 09:00 today counts here, and a line at 23:59 yesterday does not.
        double totalForTheDay = productDetails.Where(d 
            => d.OrderDate.Day == DateTime.Now.Day && d.OrderDate.Month == DateTime.Now.Month && d.OrderDate.Year == DateTime.Now.Year
        ).Sum(p => p.UnitPrice);

        // Sums yesterday only up to the current time of day, as the card label says.
        double totalForTheYesterday = productDetails.Where(d
            => d.OrderDate.Date == DateTime.Now.Date.AddDays(-1) && d.OrderDate <= DateTime.Now.AddDays(-1)
        ).Sum(p => p.UnitPrice);

        // Every card has the same member names (Id, Title, Value, Unit, Comparison, Description,
        // Style, Settings). Null comparisons are cast to a type so that the anonymous member still
        // exists.
        List<object> retVal = [
            new {
                // Ids run 1 to 5 in list order.
                Id = 1,
                Title = "Total vendido hoy:",
                Value = totalForTheDay,
                Unit = "€",
                Comparison = new {
                    Label = "Total vendido ayer hasta la misma hora:",
                    Value = totalForTheYesterday,
                    Unit = "€"
                },
                Description = "It compares the sales of today with yesterday",
                Style = new { Background = "white", Icon = "Flag" },
                Settings = new { isToShowByDefault = true }
            },
            new {
                Id = 2,
                Title = "Total en los últimos 7 días:",
                Value = totalForTheDay,
                Unit = "€",
                Comparison = (object?)null,
                Description = "It compares the sales of 7 days ago",
                Style = new { Background = "white", Icon = "Flag" },
                Settings = new { isToShowByDefault = true }
            },
            new {
                Id = 3,
                Title = "Valor vendido en el mes:",
                Value = totalForTheDay,
                Unit = "€",
                Comparison = new {
                    Label = "Valor vendido en el mes anterior:",
                    Value = totalForTheYesterday,
                    Unit = "€"
                },
                Description = "It compares the sales of 7 days ago",
                Style = new { Background = "white", Icon = "Flag" },
                Settings = new { isToShowByDefault = true }
            },
            new {
                Id = 4,
                Title = "Los 5 productos más vendidos en los últimos 6 meses:",
                Value = totalForTheDay,
                Unit = "€",
                Comparison = (object?)null,
                Description = "It compares the sales of 7 days ago",
                Style = new { Background = "white", Icon = "Star" },
                Settings = new { isToShowByDefault = true }
            },
            new {
                Id = 5,
                Title = "Oren más alta hecha en los últimos 6 meses:",
                Value = totalForTheDay,
                Unit = "€",
                Comparison = new {
                    Label = "10/05/2025",
                    Value = (double?)null,
                    Unit = (string?)null
                },
                Description = "Shows the highest order made in the last 6 months",
                Style = new { Background = "white", Icon = "Flag" },
                Settings = new { isToShowByDefault = false }
            }
        ];

        // A new list is built on every call.
        return retVal;
    }
}
