/*
 * Tests the restricted-food-times endpoints of store 1 end to end, with each test building its own
 * ShopApp and so its own temporary database. ClientWithTimes posts one batch of three times, two
 * for category 3 and one for category 4. Stored reads the rows straight from the database, so each
 * test can compare the HTTP answers with what was really stored or removed.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Tests;

public class RestrictedFoodTimesTests
{
    /// <summary>
    /// Times are sent as "HH:mm:ss" strings and dayOfWeekOption as a plain number. The same client
    /// is returned so that later requests go to the server and database that hold these rows.
    /// </summary>
    private static async Task<HttpClient> ClientWithTimes(ShopApp app)
    {
        var client = app.CreateClient();
        var created = await client.PostAsJsonAsync("/api/1/restrictedFoodTimes/", new[]
        {
            new { categoryId = 3, startTime = "12:00:00", endTime = "15:30:00", dayOfWeekOption = 1 },
            new { categoryId = 3, startTime = "19:00:00", endTime = "23:00:00", dayOfWeekOption = 2 },
            new { categoryId = 4, startTime = "08:00:00", endTime = "11:00:00", dayOfWeekOption = 0 },
        });
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        return client;
    }

    /// <summary>
    /// A new context is opened and disposed on each call, so every call sees the current rows. The
    /// Create test shows that the lowest Id is the 12:00 row of category 3.
    /// </summary>
    private static RestrictedFoodTimes[] Stored(ShopApp app)
    {
        using var db = app.Db();
        return db.RestrictedFoodTimes.OrderBy(x => x.Id).ToArray();
    }

    [Fact]
    public async Task Create_StoresEachTime()
    {
        using var app = new ShopApp();
        await ClientWithTimes(app);

        // Tuples compare element by element, so the rows must come back in posted order, with
        // "12:00:00" parsed to TimeOnly(12, 0).
        Assert.Equal(new[] { (3, new TimeOnly(12, 0), new TimeOnly(15, 30), 1), (3, new TimeOnly(19, 0), new TimeOnly(23, 0), 2), (4, new TimeOnly(8, 0), new TimeOnly(11, 0), 0) },
            Stored(app).Select(x => (x.CategoryId, x.StartTime, x.EndTime, x.DayOfWeekOption)));
    }

    [Fact]
    public async Task ByCategory_ListsThatCategorysTimes()
    {
        using var app = new ShopApp();
        var client = await ClientWithTimes(app);
        var first = Stored(app)[0];

        var times = await client.GetFromJsonAsync<JsonElement>("/api/1/restrictedFoodTimes/ByCategory/3");

        Assert.Equal(2, times.GetArrayLength());
        // Comparing raw text pins the property order, the camelCase names and the "HH:mm:ss" time
        // format. The $$ raw string keeps single braces literal and fills in {{first.Id}}.
        Assert.Equal($$"""{"id":{{first.Id}},"categoryId":3,"startTime":"12:00:00","endTime":"15:30:00","dayOfWeekOption":1}""", times[0].GetRawText());
    }

    [Fact]
    public async Task Delete_RemovesOneOrAnswersNotFound()
    {
        using var app = new ShopApp();
        var client = await ClientWithTimes(app);
        var first = Stored(app)[0];

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/1/restrictedFoodTimes/{first.Id}")).StatusCode);
        // A second delete of the same Id answers 404, and the count of 2 shows that only the one
        // row went.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/1/restrictedFoodTimes/{first.Id}")).StatusCode);
        Assert.Equal(2, Stored(app).Length);
    }

    [Fact]
    public async Task DeleteByCategory_RemovesThatCategorysTimes()
    {
        using var app = new ShopApp();
        var client = await ClientWithTimes(app);

        var response = await client.DeleteAsync("/api/1/restrictedFoodTimes/ByCategory/3");

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        // Assert.Single fails unless exactly one row is left, and that row must be the category-4
        // time.
        Assert.Equal(4, Assert.Single(Stored(app)).CategoryId);
    }

    [Fact]
    public async Task UtcInfo_NamesTheServersTimeZone()
    {
        using var app = new ShopApp();

        var info = await app.CreateClient().GetFromJsonAsync<string>("/api/1/restrictedFoodTimes/utcinfo");

        // The in-process server shares the test's local time zone, so the expected text is built
        // from TimeZoneInfo.Local.
        Assert.StartsWith($"ID: {TimeZoneInfo.Local.Id} ----- Display Name: ", info);
        Assert.EndsWith($"Base UTC Offset: {TimeZoneInfo.Local.BaseUtcOffset}", info);
    }
}
