using MenuOnlineFendanix;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using SqlServerStandIn;

namespace MenuOnlineFendanix.Tests;

/// <summary>
/// The whole app, through Program, on a store database and web root of its own in a new temporary
/// folder. Store 1 is named "shop1", as in appsettings.json.
/// </summary>
public class ShopApp : WebApplicationFactory<Program>
{
    public const string StoreName = "shop1";
    public string Folder { get; } = Directory.CreateTempSubdirectory("shop-").FullName;
    public string WebRoot => Path.Combine(Folder, "wwwroot");
    public string StoreFolder => Path.Combine(WebRoot, StoreName);
    private string ConnectionString => $"Data Source={Path.Combine(Folder, "shop.db")}";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        Directory.CreateDirectory(StoreFolder);
        builder.UseWebRoot(WebRoot);
        builder.UseSetting("StoreSettings:Stores:0:ConnectionString", ConnectionString);
    }

    /// <summary>
    /// A context on the store's database, as the ordering side or a reader would open it.
    /// </summary>
    public ApplicationDbContext Db()
    {
        _ = Server;
        var options = new DbContextOptionsBuilder<ApplicationDbContext>()
            .UseSqlite(new SqlServerConnection(ConnectionString), contextOwnsConnection: true).Options;
        return new ApplicationDbContext(options);
    }

    /// <summary>
    /// A service scope standing in a request for store 1 on http://localhost, so the program's
    /// own registrations resolve as they do in a request.
    /// </summary>
    public IServiceScope ShopRequest()
    {
        var scope = Services.CreateScope();
        var context = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        context.Request.Scheme = "http";
        context.Request.Host = new HostString("localhost");
        context.Request.RouteValues["shopId"] = "1";
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
    }
}
