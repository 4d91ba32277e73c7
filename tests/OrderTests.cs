/*
 * Tests for IOrderBusinessLogic resolved inside a shop request scope. They cover creating orders,
 * grouping one table's orders, and telling whether an order must wait for others in its group.
 */
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.Entities;
using Microsoft.Extensions.DependencyInjection;

namespace MenuOnlineFendanix.Tests;

public class OrderTests
{
    [Fact]
    public async Task Create_StoresARequestedOrderAndReadsItBack()
    {
        using var app = new ShopApp();
        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<IOrderBusinessLogic>();

        var before = DateTime.UtcNow;
        // true for take-away is stored as Take_Away 1, and the first order on table 4 opens group
        // 1.
        var order = await logic.Create("Ann", true, 4, 12.5m);
        // The overload that takes an Order exists only on the concrete class, hence the cast. Its
        // given status Completed is kept rather than reset to Requested.
        var given = await ((OrderBusinessLogic)logic).Create(new Order { ClientName = "Bob", numTable = 9, OrderStatus = OrderStatus.Completed });

        Assert.True(order.Id > 0);
        Assert.Equal(("Ann", 1, 4, 12.5m, OrderStatus.Requested, 1L), (order.ClientName, order.Take_Away, order.numTable, order.TotalPrice, order.OrderStatus, order.GroupId));
        // The timestamp is taken in UTC and must fall between the two reads of DateTime.UtcNow.
        Assert.InRange(order.timestamp, before, DateTime.UtcNow);
        Assert.Equal(("Bob", 9, OrderStatus.Completed), (given.ClientName, given.numTable, given.OrderStatus));
        using var db = app.Db();
        Assert.Equal(new[] { order.Id, given.Id }, db.Orders.OrderBy(o => o.Id).Select(o => o.Id));
    }

    [Fact]
    public async Task Create_GroupsATablesOrdersOfTheLastMinute()
    {
        using var app = new ShopApp();
        using (var db = app.Db())
        {
            // This order is two minutes old, older than a minute, so its group 4 is not joined,
            // but its number is still counted on.
            db.Add(new Order { numTable = 7, GroupId = 4, timestamp = DateTime.UtcNow.AddMinutes(-2) });
            db.SaveChanges();
        }
        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<IOrderBusinessLogic>();

        var first = await logic.Create("Ann", false, 7, 1m);
        var second = await logic.Create("Bob", false, 7, 1m);
        var otherTable = await logic.Create("Cid", false, 8, 1m);

        // Table 7 moves on from 4 to 5, and the second order within the minute joins group 5.
        // Table 8 starts at 1 although group 5 exists on table 7, so numbering is per table.
        Assert.Equal((5L, 5L, 1L), (first.GroupId, second.GroupId, otherTable.GroupId));
    }

    [Fact]
    public async Task GetWaitStatusForTable_MustWaitWhenTheGroupHoldsOthers()
    {
        using var app = new ShopApp();
        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<IOrderBusinessLogic>();
        var alone = await logic.Create("Ann", false, 2, 1m);
        var first = await logic.Create("Bob", false, 3, 1m);
        await logic.Create("Cid", false, 3, 1m);

        Assert.False((await logic.GetWaitStatusForTable(alone.Id)).MustWaitForOthers);
        // Table 2's order is alone in its group, while table 3's first order shares its group with
        // a second order.
        Assert.True((await logic.GetWaitStatusForTable(first.Id)).MustWaitForOthers);
    }
}
