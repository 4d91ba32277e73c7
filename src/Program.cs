/*
 * Starts the menu back end. It registers configuration, a per-store database context, AutoMapper,
 * Tinify, the repositories and the business services; it then creates each configured store's
 * database and maps the API under /api/{shopId}. The scoped services of a request share one
 * context, whose connection string the store resolver picks for that request. Store databases are
 * SQLite files reached through SqlServerConnection, which rewrites T-SQL isnull calls.
 */
using MenuOnlineFendanix;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.BusinessLogic.Images;
using MenuOnlineFendanix.BusinessLogic.Import;
using MenuOnlineFendanix.Endpoints;
using MenuOnlineFendanix.Repositories;
using MenuOnlineFendanix.Repositories.BusinessIntelligence;
using MenuOnlineFendanix.services.Export;
using MenuOnlineFendanix.services.Export.TinifyServices;
using MenuOnlineFendanix.services.Import;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using SqlServerStandIn;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddHttpContextAccessor();
// Binds the StoreSettings section, including each store's connection string, to
// StoreSettingOptions.
builder.Services.Configure<StoreSettingOptions>(builder.Configuration.GetSection("StoreSettings"));
builder.Services.AddScoped<IStoreInfoResolver, StoreInfoResolver>();
// Each request works on the database of the store that its shopId names.
builder.Services.AddDbContext<ApplicationDbContext>((services, options) =>
    UseStoreDatabase(options, services.GetRequiredService<IStoreInfoResolver>().GetCurrentStoreInfo().ConnectionString));
builder.Services.AddAutoMapper(typeof(Program));
builder.Services.RegisterTinify(builder.Configuration);

builder.Services.AddScoped<IRepositoryProducts, RepositoryProducts>();
builder.Services.AddScoped<IRepositoryCategories, RepositoryCategories>();
builder.Services.AddScoped<IRepositoryModifierGroups, RepositoryModifierGroups>();
builder.Services.AddScoped<IRepositoryModifierOptions, RepositoryModifierOptions>();
builder.Services.AddScoped<IRepositoryVariants, RepositoryVariants>();
builder.Services.AddScoped<IRepositoryTranslations, RepositoryTranslations>();
builder.Services.AddScoped<IRepositorySiteSettings, RepositorySiteSettings>();
builder.Services.AddScoped<IRepositoryRestrictedFoodTimes, RepositoryRestrictedFoodTimes>();
builder.Services.AddScoped<IOrdersDataAccess, RepositoryOrders>();
// Both interfaces resolve to the same scoped RepositoryOrders, so within a request they share one
// instance and its context.
builder.Services.AddScoped<IRepositoryOrders>(services => services.GetRequiredService<IOrdersDataAccess>());

builder.Services.AddScoped<OrderUtilities>();
builder.Services.AddScoped<IDashboardDataAccess, DashboardDataAccess>();
builder.Services.AddScoped<DashboardBusinessLogic>();
builder.Services.AddScoped<IBIDataAccess, BIDataAccess>();
builder.Services.AddScoped<StarPrinterBusinessLogic>();
// There are two IPrinterBusinessLogic registrations: injecting an IEnumerable gets both, while a
// single injection gets the last one, the Star logic.
builder.Services.AddScoped<IPrinterBusinessLogic, EscPosPrinterBusinessLogic>();
// Reuses the request's StarPrinterBusinessLogic rather than creating a second instance.
builder.Services.AddScoped<IPrinterBusinessLogic>(services => services.GetRequiredService<StarPrinterBusinessLogic>());
builder.Services.AddScoped<PrinterBusinessLogicHandler>();
builder.Services.AddScoped<ImagesBusinessLogic>();
builder.Services.AddScoped<IStoreFilesHandler, StoreFilesHandler>();
builder.Services.AddScoped<IFileStorage, LocalStorage>();
builder.Services.AddScoped<ProductBusinessLogic>();
builder.Services.AddScoped<IOrderBusinessLogic, OrderBusinessLogic>();
builder.Services.AddScoped<IProductBulkExportHandler, ProductBulkExportHandler>();
builder.Services.AddScoped<ITranslationBulkExportHandler, TranslationBulkExportHandler>();
builder.Services.AddScoped<ITranslationBulkImportHandler, TranslationBulkImportHandler>();
builder.Services.AddScoped<TranslationBulkImportBusinessLogic>();

var app = builder.Build();

// Runs once at startup, outside any request, so no shopId exists and each store's options are
// built here. EnsureCreated creates a missing database and its schema, applies no migrations and
// leaves an existing database unchanged.
foreach (var store in app.Services.GetRequiredService<IOptions<StoreSettingOptions>>().Value.Stores)
{
    var options = new DbContextOptionsBuilder<ApplicationDbContext>();
    UseStoreDatabase(options, store.ConnectionString);
    // Disposing the context also closes its connection, which the context owns.
    using var context = new ApplicationDbContext(options.Options);
    context.Database.EnsureCreated();
}

app.UseStaticFiles();

// Every route sits under the {shopId} segment, which picks the request's store database.
var api = app.MapGroup("/api/{shopId}");
api.MapGroup("/dashboard").MapDashboard();
api.MapGroup("/escpos").MapEscPosPrinter();
api.MapGroup("/images").MapImages();
api.MapGroup("/restrictedFoodTimes").MapRestrictedFoodTimes();
api.MapGroup("/siteSettings").MapSiteSettings();
api.MapGroup("/starPrinter").MapStarPrinter();
api.MapGroup("/translations").MapTranslations();

app.Run();

static void UseStoreDatabase(DbContextOptionsBuilder options, string connectionString)
{
    // contextOwnsConnection hands the connection to the context, which disposes it;
    // SqlServerConnection makes its commands rewrite isnull( to ifnull(.
    options.UseSqlite(new SqlServerConnection(connectionString), contextOwnsConnection: true);
}
