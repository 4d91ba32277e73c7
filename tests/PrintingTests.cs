/*
 * Tests for the printer routes. The escpos route returns a binary ticket, and the starPrinter
 * route answers polls and returns text jobs; both take the pending table group and move its orders
 * to Printing. Orders are saved with a UTC timestamp and one burger line carrying a sauce
 * modifier. Tickets are searched as Latin-1 bytes, and their dates are compared after conversion
 * into TicketZone. A second request after a print finds nothing, which shows that printing changes
 * the orders' state.
 */
using System.Net;
using System.Text;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace MenuOnlineFendanix.Tests;

/// <summary>
/// Printers polling for the oldest pending table group, on orders stored as the ordering side
/// stores them.
/// </summary>
public class PrintingTests
{
    /// <summary>
    /// Ticket dates are expected in this zone, so each test converts the stored UTC timestamp into
    /// it before formatting.
    /// </summary>
    private static readonly TimeZoneInfo TicketZone = TimeZoneInfo.FindSystemTimeZoneById("Romance Standard Time");

    /// <summary>
    /// Stores a burger with a sauce option and returns the group's and the option's ids.
    /// </summary>
    private static (int groupId, int optionId) AddMenu(ShopApp app)
    {
        using var db = app.Db();
        var sauce = new ModifierGroup { Label = "Sauce", Ordering = 1 };
        var ketchup = new ModifierOption { Name = "Ketchup", ModifierGroup = sauce };
        db.AddRange(ketchup, new Product { Name = "Burger", NameToPrint = "BURGER", Price = 5.5m });
        db.SaveChanges();
        return (sauce.Id, ketchup.Id);
    }

    /// <summary>
    /// Each order holds one line of two burgers at 5.5 and has a TotalPrice of 5.5, with the
    /// modifier ids from AddMenu. The long category name shows how the ticket cuts text.
    /// </summary>
    private static Order AddOrder(ShopApp app, int numTable, long groupId, DateTime timestamp, (int groupId, int optionId) modifier, string clientName = "Ann")
    {
        using var db = app.Db();
        var order = new Order
        {
            ClientName = clientName, Take_Away = 0, numTable = numTable, GroupId = groupId, TotalPrice = 5.5m,
            OrderStatus = OrderStatus.Requested, timestamp = timestamp,
            OrderDetails =
            {
                new OrderDetails
                {
                    ProductName = "Burger", ProductCategory = "Main dishes and drinks", Quantity = 2, Price = 5.5m,
                    OrderDetailModifier = { new OrderDetailModifier { ModifierGroupId = modifier.groupId, ModifierOptionId = modifier.optionId } },
                },
            },
        };
        db.Add(order);
        db.SaveChanges();
        return order;
    }

    /// <summary>
    /// Looks for part as one contiguous run of bytes anywhere in data.
    /// </summary>
    private static bool Holds(byte[] data, byte[] part) => data.AsSpan().IndexOf(part) >= 0;

    /// <summary>
    /// Latin-1 turns each character into exactly one byte, so text compares byte for byte with the
    /// ticket.
    /// </summary>
    private static bool Holds(byte[] data, string text) => Holds(data, Encoding.Latin1.GetBytes(text));

    [Fact]
    public async Task EscPos_PrintsTheTableGroupAsOneTicketAndMarksItsOrdersPrinting()
    {
        using var app = new ShopApp();
        var menu = AddMenu(app);
        var first = AddOrder(app, 5, 1, DateTime.UtcNow.AddMinutes(-10), menu);
        var last = AddOrder(app, 5, 1, DateTime.UtcNow.AddMinutes(-5), menu, "Bob");
        var client = app.CreateClient();

        var response = await client.GetAsync("/api/1/escpos/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/octet-stream", response.Content.Headers.ContentType!.MediaType);
        var ticket = await response.Content.ReadAsByteArrayAsync();
        // The header comes from the later order of the group: its time, its id and its client
        // name.
        var date = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(last.timestamp, DateTimeKind.Utc), TicketZone);
        Assert.True(Holds(ticket, date.ToString("dd-MM-yyyy HH:mm")));
        Assert.True(Holds(ticket, $"N. {last.Id} Table: 5\n"));
        Assert.True(Holds(ticket, "Take In\n"));
        Assert.True(Holds(ticket, "Name: Bob\n"));
        // "Main dishes and" is the category's first 15 characters. The next assert checks that
        // this line ends right there, without a trailing space.
        Assert.True(Holds(ticket, "Main dishes and\n"));
        Assert.False(Holds(ticket, "Main dishes and "));
        Assert.True(Holds(ticket, "x2"));
        Assert.True(Holds(ticket, "BURGER\n"));
        Assert.True(Holds(ticket, "Sauce: \n->Ketchup\n"));
        // 11.00 equals the two orders' TotalPrice of 5.5 each. The byte runs below are checked
        // exactly as given.
        Assert.True(Holds(ticket, [.. Encoding.Latin1.GetBytes("11.00"), 0xD5]));
        Assert.True(Holds(ticket, [0x1B, 0x42, 5, 50]));
        Assert.True(Holds(ticket, [0x1D, 0x56, 0x42, 3]));

        using (var db = app.Db())
        {
            Assert.All(db.Orders, o => Assert.Equal(OrderStatus.Printing, o.OrderStatus));
            // Printing writes one statistics row per printed order, each holding the modifier
            // group's label and the option's name.
            Assert.Equal(new[] { first.Id, last.Id }, db.OrderDetailStatistics.OrderBy(s => s.OrderId).Select(s => s.OrderId));
            Assert.All(db.OrderDetailStatistics, s => Assert.Equal(("Sauce", "Ketchup"), (s.ModifierGroup, s.ModifierOptions)));
        }

        // Both orders are now Printing, so a second request gets 204 and no bytes.
        var again = await client.GetAsync("/api/1/escpos/");
        Assert.Equal(HttpStatusCode.NoContent, again.StatusCode);
        Assert.Empty(await again.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task StarPoll_TellsWhetherAJobIsReady()
    {
        using var app = new ShopApp();
        var client = app.CreateClient();
        // A printer poll body. Only jobReady in the answer is checked, and it follows whether any
        // order is pending.
        const string poll = """{"status":"23 6 0 0 0 0 0 0 0 ","printerMAC":"00:11:62:aa:bb:cc","statusCode":"200%20OK","printingInProgress":false}""";

        async Task<string> Poll()
        {
            var response = await client.PostAsync("/api/1/starPrinter/", new StringContent(poll, Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        Assert.Equal("""{"jobReady":false,"mediaTypes":["text/plain"]}""", await Poll());
        AddOrder(app, 5, 1, DateTime.UtcNow.AddMinutes(-5), AddMenu(app));
        Assert.Equal("""{"jobReady":true,"mediaTypes":["text/plain"]}""", await Poll());

        // A poll with no body is refused with 400.
        var withoutBody = await client.PostAsync("/api/1/starPrinter/", null);
        Assert.Equal(HttpStatusCode.BadRequest, withoutBody.StatusCode);
    }

    [Fact]
    public async Task StarJob_IsTheTicketInPlainText()
    {
        using var app = new ShopApp();
        var menu = AddMenu(app);
        var order = AddOrder(app, 5, 1, DateTime.UtcNow.AddMinutes(-5), menu);
        var client = app.CreateClient();

        // Without a type, the job route answers 200 with an empty body and leaves the order
        // pending for the typed request below.
        var withoutType = await client.GetAsync("/api/1/starPrinter/");
        Assert.Equal(HttpStatusCode.OK, withoutType.StatusCode);
        Assert.Empty(await withoutType.Content.ReadAsStringAsync());

        var response = await client.GetAsync("/api/1/starPrinter/?type=text/plain");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var date = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(order.timestamp, DateTimeKind.Utc), TicketZone);
        var lines = (await response.Content.ReadAsStringAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToList();
        // Total €5.50 is the order's TotalPrice, not quantity 2 times 5.5. The category is cut to
        // the same 15 characters as on the binary ticket.
        Assert.Equal(new[]
        {
            date.ToString("dd-MM-yyyy HH:mm"), $"N.Order {order.Id}", "Num.Table 5", "Take In", "Name: Ann", "-------",
            "Main dishes and: BURGER x 2", "Sauce", "Ketchup", "Total €5.50",
        }, lines);
        using (var db = app.Db())
        {
            Assert.Equal(OrderStatus.Printing, db.Orders.Single().OrderStatus);
            Assert.Single(db.OrderDetailStatistics);
        }

        // The only order is Printing now, so the text route gives 200 with an empty body rather
        // than 204.
        var nothingPending = await client.GetAsync("/api/1/starPrinter/?type=text/plain");
        Assert.Equal(HttpStatusCode.OK, nothingPending.StatusCode);
        Assert.Empty(await nothingPending.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task StarMarkup_TakesItsSizeFromTheSiteSettings()
    {
        using var app = new ShopApp();
        var order = AddOrder(app, 5, 1, DateTime.UtcNow.AddMinutes(-5), AddMenu(app));
        using var request = app.ShopRequest();
        var star = request.ServiceProvider.GetRequiredService<StarPrinterBusinessLogic>();

        // With no SiteSettings row the magnification is 1. The same service instance then picks up
        // PrintFontSize 2 from a row saved through another context, so the value is not kept from
        // the first call.
        Assert.True(Holds(await star.GetNextPrinterCommands(order), "[magnify: width 1; height 1]"));
        using (var db = app.Db())
        {
            db.Add(new SiteSettings { DomainName = "menu.example", StoreName = "Shop One", StoreId = 1, PrintFontSize = 2 });
            db.SaveChanges();
        }
        Assert.True(Holds(await star.GetNextPrinterCommands(order), "[magnify: width 2; height 2]"));
    }

    [Fact]
    public async Task Printing_TakesOnlyRecentOrdersAndOnlyTheOldestOrdersTableGroup()
    {
        using var app = new ShopApp();
        var menu = AddMenu(app);
        // At three hours old this order is never printed and stays Requested.
        AddOrder(app, 3, 1, DateTime.UtcNow.AddHours(-3), menu, "Old");
        var oldest = AddOrder(app, 5, 2, DateTime.UtcNow.AddMinutes(-20), menu, "Ann");
        var otherTable = AddOrder(app, 6, 2, DateTime.UtcNow.AddMinutes(-10), menu, "Bob");
        var otherGroup = AddOrder(app, 5, 3, DateTime.UtcNow.AddMinutes(-5), menu, "Cid");
        var client = app.CreateClient();

        var tickets = new List<byte[]>();
        // Keeps polling until any status other than 200 comes back, collecting each ticket along
        // the way.
        for (var response = await client.GetAsync("/api/1/escpos/"); response.StatusCode == HttpStatusCode.OK; response = await client.GetAsync("/api/1/escpos/"))
            tickets.Add(await response.Content.ReadAsByteArrayAsync());

        Assert.Equal(3, tickets.Count);
        Assert.True(Holds(tickets[0], $"N. {oldest.Id} Table: 5\n"));
        // Table 6 shares group 2 with table 5 but prints separately, so a ticket covers one
        // table's group. Tickets come out oldest first.
        Assert.True(Holds(tickets[1], $"N. {otherTable.Id} Table: 6\n"));
        Assert.True(Holds(tickets[2], $"N. {otherGroup.Id} Table: 5\n"));
        Assert.All(tickets, t => Assert.False(Holds(t, "Name: Old")));
        using var db = app.Db();
        Assert.Equal(OrderStatus.Requested, db.Orders.Single(o => o.ClientName == "Old").OrderStatus);
    }
}
