using System.Net;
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
}
