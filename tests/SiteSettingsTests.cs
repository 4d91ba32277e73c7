/*
 * Checks that the site-settings endpoint of store 1 always answers with a JSON array: "[]" on a
 * fresh database, and one element holding the row written straight through ShopApp.Db.
 */
using System.Net;
using System.Text.Json;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Tests;

public class SiteSettingsTests
{
    [Fact]
    public async Task SiteSettings_AreAnEmptyListOnAnEmptyTable()
    {
        using var app = new ShopApp();

        var response = await app.CreateClient().GetAsync("/api/1/siteSettings/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("[]", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task SiteSettings_AreAListOfTheOneRow()
    {
        using var app = new ShopApp();
        // The context is disposed before the request, and this closes the connection it owns, so
        // the saved row is committed before the endpoint reads the file.
        using (var db = app.Db())
        {
            db.Add(new SiteSettings { DomainName = "menu.example", StoreName = "Shop One", StoreId = 1, PrintFontSize = 2 });
            db.SaveChanges();
        }

        var settings = JsonDocument.Parse(await app.CreateClient().GetStringAsync("/api/1/siteSettings/")).RootElement;

        var row = Assert.Single(settings.EnumerateArray());
        // The JSON uses camelCase property names, and PrintFontSize comes back as a number.
        Assert.Equal(("menu.example", "Shop One", 2), (row.GetProperty("domainName").GetString(), row.GetProperty("storeName").GetString(), row.GetProperty("printFontSize").GetInt32()));
    }
}
