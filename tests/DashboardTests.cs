/*
 * Integration tests for the dashboard routes under /api/1/dashboard. Each test builds its own
 * ShopApp, seeds it through short-lived contexts from app.Db() and then calls the route with an
 * HTTP client. The seeding helpers save at once, so ids set by SaveChanges can appear in the
 * expected JSON. Responses are read as raw JSON text or as a JsonElement, so property names, their
 * order and null output are all checked exactly.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Tests;

public class DashboardTests
{
    /// <summary>
    /// Stores one completed order at the given timestamp with one detail line per price. With no
    /// prices the order has no details.
    /// </summary>
    private static void AddOrder(ShopApp app, DateTime timestamp, params decimal[] prices)
    {
        using var db = app.Db();
        var order = new Order { ClientName = "Ann", OrderStatus = OrderStatus.Completed, timestamp = timestamp };
        order.OrderDetails.AddRange(prices.Select(p => new OrderDetails { ProductName = "Cola", ProductCategory = "Drinks", Price = p }));
        db.Add(order);
        db.SaveChanges();
    }

    /// <summary>
    /// The burger reaches the database only through its category link, so it gets a category, while
    /// the cola is saved with none. The returned entities carry the ids set by SaveChanges.
    /// </summary>
    private static (Product burger, Product cola) AddProducts(ShopApp app)
    {
        using var db = app.Db();
        var mains = new Category { Name = "Mains" };
        var burger = new Product { Name = "Burger", Description = "Beef", Price = 5.5m, Image = "burger.png", Ordering = 2 };
        var cola = new Product { Name = "Cola", Price = 2.5m, Ordering = 1 };
        db.Add(new ProductCategory { Product = burger, Category = mains });
        db.Add(cola);
        db.SaveChanges();
        return (burger, cola);
    }

    [Fact]
    public async Task Cards_CompareTodaysSalesWithYesterdays()
    {
        using var app = new ShopApp();
        var now = DateTime.Now;
        // With now at 14:00, today's order lands at 07:00, the 2 at 07:00 yesterday, the 50 at
        // 19:00 yesterday (later than the current time of day) and the 100 at midnight three days
        // back.
        AddOrder(app, now.Date + (now - now.Date) / 2, 3m, 4.5m);
        AddOrder(app, now.Date.AddDays(-1) + (now - now.Date) / 2, 2m);
        AddOrder(app, now.AddDays(-1) + (now.Date.AddDays(1) - now) / 2, 50m);
        AddOrder(app, now.Date.AddDays(-3), 100m);

        var cards = await app.CreateClient().GetFromJsonAsync<JsonElement>("/api/1/dashboard/");

        Assert.Equal(5, cards.GetArrayLength());
        Assert.Equal(Enumerable.Range(1, 5), cards.EnumerateArray().Select(c => c.GetProperty("id").GetInt32()));
        // 3 + 4.5 = 7.5 for today. The comparison value 2 leaves out the 50, so yesterday is
        // counted only up to the current time of day.
        Assert.Equal(7.5, cards[0].GetProperty("value").GetDouble());
        Assert.Equal(2, cards[0].GetProperty("comparison").GetProperty("value").GetDouble());
    }

    [Fact]
    public async Task ProductsList_ListsEveryProduct()
    {
        using var app = new ShopApp();
        var (burger, cola) = AddProducts(app);

        var products = await app.CreateClient().GetFromJsonAsync<JsonElement>("/api/1/dashboard/productsList");

        // The burger comes first although its Ordering is higher, so this list is not sorted by
        // Ordering.
        Assert.Equal(
            $$"""[{"id":{{burger.Id}},"name":"Burger","price":5.5,"description":"Beef","image":"burger.png"},{"id":{{cola.Id}},"name":"Cola","price":2.5,"description":null,"image":null}]""",
            products.GetRawText());
    }

    [Fact]
    public async Task ProductsOrderByCat_ListsTheCategorysProductsOrNoContent()
    {
        using var app = new ShopApp();
        var (burger, _) = AddProducts(app);
        // This works because the burger was added through the join row, and saving filled its
        // ProductCategories.
        var categoryId = burger.ProductCategories.Single().CategoryId;
        var client = app.CreateClient();

        var products = await client.GetFromJsonAsync<JsonElement>($"/api/1/dashboard/productsOrderByCat?catId={categoryId}");
        // The next id holds no category, so the route must answer 204 with an empty body.
        var none = await client.GetAsync($"/api/1/dashboard/productsOrderByCat?catId={categoryId + 1}");

        Assert.Equal($$"""[{"id":{{burger.Id}},"name":"Burger","ordering":2,"image":"burger.png"}]""", products.GetRawText());
        Assert.Equal(HttpStatusCode.NoContent, none.StatusCode);
        Assert.Empty(await none.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Settings_AreTheOneLanguage()
    {
        using var app = new ShopApp();

        var settings = await app.CreateClient().GetStringAsync("/api/1/dashboard/Settings");

        Assert.Equal("""[{"sp":{"code":"sp","name":"Español","img":"sp.png"}}]""", settings);
    }

    [Fact]
    public async Task SaveProdOrdering_SavesUntilTheFirstUnknownId()
    {
        using var app = new ShopApp();
        var (burger, cola) = AddProducts(app);
        var client = app.CreateClient();

        var saved = await client.PutAsJsonAsync("/api/1/dashboard/saveProdOrdering", new[] { new { id = burger.Id, ordering = 1 }, new { id = cola.Id, ordering = 2 } });
        Assert.Equal(HttpStatusCode.NoContent, saved.StatusCode);

        var unknown = await client.PutAsJsonAsync("/api/1/dashboard/saveProdOrdering",
            new[] { new { id = burger.Id, ordering = 7 }, new { id = 999, ordering = 8 }, new { id = cola.Id, ordering = 9 } });
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);

        using var db = app.Db();
        // Ordered by id, burger then cola. The burger's 7 was saved before the unknown id 999
        // stopped the request, while the cola keeps the 2 from the first request.
        Assert.Equal(new int?[] { 7, 2 }, db.Products.OrderBy(p => p.Id).Select(p => p.Ordering));
    }
}
