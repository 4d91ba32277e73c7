/*
 * Tests translation languages, Excel export and import over HTTP, and product loading with
 * translations through the program's own services. AddTranslatedMenu writes a small menu and its
 * translations directly into the store database. Export and Import send an EPPlus workbook to the
 * endpoints and back. StoredTranslations reads the table as sorted tuples, so results are compared
 * without regard to insertion order. ShopRequest gives the business-logic classes a scope resolved
 * as in a store-1 request.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.BusinessLogic.Import;
using MenuOnlineFendanix.Entities;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;

namespace MenuOnlineFendanix.Tests;

public class TranslationTests
{
    /// <summary>
    /// These are the sheet names the export writes. The missing-sheet test shows that an import
    /// lacking any one of them is refused.
    /// </summary>
    private static readonly string[] TranslationSheets =
        { "Translation Products", "Translation Modifier Groups", "Translation Modifier Options", "Translation Variants", "Translation Categories" };

    private static Translation Translate(TranslationEntityType type, string text, string code, string name, string? description = null) =>
        new() { TranslationEntityType = type, EntityText = text, LanguageCode = code, TranslatedName = name, TranslatedDescription = description };

    /// <summary>
    /// A menu of one product of each kind, with German translations for all but the variant.
    /// </summary>
    private static void AddTranslatedMenu(ShopApp app)
    {
        using var db = app.Db();
        var sauce = new ModifierGroup { Label = "Sauce" };
        var burger = new Product { Name = "Burger", Description = "Beef" };
        // Adding a join row also inserts the product, group, variant and category it points to, so
        // these need no Add calls of their own.
        db.Add(new ProductModifierGroup { Product = burger, ModifierGroup = sauce });
        db.Add(new ModifierOption { Name = "Ketchup", ModifierGroup = sauce });
        db.Add(new ProductVariant { Product = burger, Variant = new Variant { Name = "Large" } });
        db.Add(new ProductCategory { Product = burger, Category = new Category { Name = "Mains" } });
        // Soup is disabled and translated only into English. This gives the language list its "en"
        // while LoadProducts leaves Soup out. The variant "Large" has no translation, so its
        // export row has empty cells.
        db.Add(new Product { Name = "Soup", Enabled = false });
        db.AddRange(
            Translate(TranslationEntityType.Product, "Burger", "de", "Hamburger", "Rind"),
            Translate(TranslationEntityType.ModifierGroup, "Sauce", "de", "Soße"),
            Translate(TranslationEntityType.ModifierOption, "Ketchup", "de", "Tomatenketchup", "Rot"),
            Translate(TranslationEntityType.Category, "Mains", "de", "Hauptgerichte", "Warm"),
            Translate(TranslationEntityType.Product, "Soup", "en", "Soup", "Hot"));
        db.SaveChanges();
    }

    /// <summary>
    /// Reads the used range from A1 as a row-major two-dimensional array. Blank cells come back as
    /// null, which matches the nulls in the expected arrays.
    /// </summary>
    private static object?[,] Cells(ExcelWorksheet sheet) => (object?[,])sheet.Cells[1, 1, sheet.Dimension.Rows, sheet.Dimension.Columns].Value;

    private static async Task<ExcelPackage> Export(HttpClient client)
    {
        var response = await client.GetAsync("/api/1/translations/bulkTranslationsExport");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("export_translations.xlsx", response.Content.Headers.ContentDisposition!.FileName);
        // The downloaded bytes are opened in memory, so a test can edit the workbook and send it
        // back through Import.
        return new ExcelPackage(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
    }

    private static async Task<string> Import(HttpClient client, ExcelPackage package)
    {
        // GetAsByteArray saves the workbook with any edits made to it. It is posted as the
        // multipart field "file", with an .xlsx content type.
        var file = new ByteArrayContent(package.GetAsByteArray());
        file.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        var response = await client.PostAsync("/api/1/translations/bulkTranslationsImport", new MultipartFormDataContent { { file, "file", "translations.xlsx" } });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Only the status is checked here. A refused import still answers 200 and reports its
        // outcome in the text, for example "OK = False".
        return await response.Content.ReadAsStringAsync();
    }

    private static List<(TranslationEntityType, string, string, string, string?)> StoredTranslations(ShopApp app)
    {
        using var db = app.Db();
        // AsEnumerable moves the projection into memory. Empty descriptions become null, so a
        // stored "" and a stored null compare equal. Tuples then sort by type, text, language and
        // name.
        return db.Translations.AsEnumerable()
            .Select(t => (t.TranslationEntityType, t.EntityText, t.LanguageCode, t.TranslatedName, string.IsNullOrEmpty(t.TranslatedDescription) ? null : t.TranslatedDescription))
            .OrderBy(t => t).ToList();
    }

    [Fact]
    public async Task Languages_AreTheDistinctCodes()
    {
        using var app = new ShopApp();
        AddTranslatedMenu(app);

        var codes = await app.CreateClient().GetFromJsonAsync<string[]>("/api/1/translations/");

        // Each code appears once although "de" sits on four rows.
        Assert.Equal(new[] { "de", "en" }, codes);
    }

    [Fact]
    public async Task Export_WritesTheFiveTranslationSheets()
    {
        using var app = new ShopApp();
        AddTranslatedMenu(app);

        using var package = await Export(app.CreateClient());

        Assert.Equal(TranslationSheets.Order(), package.Workbook.Worksheets.Select(s => s.Name).Order());
        // Each sheet has a header row and then one row per entity. Every language adds a Name and
        // a Description column, "de" before "en". The disabled Soup is still listed.
        Assert.Equal(new object?[,] { { "Name", "de Name", "de Description", "en Name", "en Description" }, { "Burger", "Hamburger", "Rind", null, null }, { "Soup", null, null, "Soup", "Hot" } },
            Cells(package.Workbook.Worksheets["Translation Products"]));
        // Modifier groups have only a Label column per language, with no description.
        Assert.Equal(new object?[,] { { "Label", "de Label", "en Label" }, { "Sauce", "Soße", null } }, Cells(package.Workbook.Worksheets["Translation Modifier Groups"]));
        Assert.Equal(new object?[,] { { "Name", "de Name", "de Description", "en Name", "en Description" }, { "Ketchup", "Tomatenketchup", "Rot", null, null } },
            Cells(package.Workbook.Worksheets["Translation Modifier Options"]));
        Assert.Equal(new object?[,] { { "Name", "de Name", "de Description", "en Name", "en Description" }, { "Large", null, null, null, null } },
            Cells(package.Workbook.Worksheets["Translation Variants"]));
        Assert.Equal("Hauptgerichte", package.Workbook.Worksheets["Translation Categories"].Cells[2, 2].Value);
    }

    [Fact]
    public async Task Import_ReplacesAllTranslationsWithTheWorkbooks()
    {
        using var app = new ShopApp();
        AddTranslatedMenu(app);
        var client = app.CreateClient();
        using var package = await Export(client);
        var products = package.Workbook.Worksheets["Translation Products"];
        // B2 overwrites the German name. F1 and G1 add a French language, and only its name is
        // filled in, so its description stays blank.
        products.Cells[2, 2].Value = "Cheeseburger";
        products.Cells[1, 6].Value = "fr Name";
        products.Cells[1, 7].Value = "fr Description";
        products.Cells[2, 6].Value = "Hambourgeois";

        await Import(client, package);

        // Every row matches the workbook. Burger's German name changes and keeps its description,
        // French arrives with a null description, and the rows on unedited sheets survive because
        // the exported workbook carried them.
        Assert.Equal(new (TranslationEntityType, string, string, string, string?)[]
        {
            (TranslationEntityType.Product, "Burger", "de", "Cheeseburger", "Rind"),
            (TranslationEntityType.Product, "Burger", "fr", "Hambourgeois", null),
            (TranslationEntityType.Product, "Soup", "en", "Soup", "Hot"),
            (TranslationEntityType.ModifierGroup, "Sauce", "de", "Soße", null),
            (TranslationEntityType.ModifierOption, "Ketchup", "de", "Tomatenketchup", "Rot"),
            (TranslationEntityType.Category, "Mains", "de", "Hauptgerichte", "Warm"),
        }.OrderBy(t => t), StoredTranslations(app));
        using var again = await Export(client);
        // A second export shows the imported French column next after English, in column F.
        Assert.Equal("Hambourgeois", again.Workbook.Worksheets["Translation Products"].Cells[2, 6].Value);
    }

    [Fact]
    public async Task Import_OfAWorkbookLackingASheetOrOfNoListKeepsTheStoredTranslations()
    {
        using var app = new ShopApp();
        AddTranslatedMenu(app);
        var client = app.CreateClient();
        var stored = StoredTranslations(app);
        using var package = await Export(client);
        package.Workbook.Worksheets.Delete("Translation Categories");

        // When the categories sheet is missing, the answer contains "OK = False" and the stored
        // translations stay as they were.
        Assert.Contains("OK = False", await Import(client, package));
        Assert.Equal(stored, StoredTranslations(app));

        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<TranslationBulkImportBusinessLogic>();
        // Called directly with null, the import throws ArgumentNullException and changes nothing.
        await Assert.ThrowsAsync<ArgumentNullException>(() => logic.ImportTranslations(null!));
        Assert.Equal(stored, StoredTranslations(app));
    }

    [Fact]
    public async Task Import_SkipsBlankLanguagesAndStopsReadingHeadersAtTheFirstBlankOne()
    {
        using var app = new ShopApp();
        var client = app.CreateClient();
        using var package = new ExcelPackage();
        foreach (var name in TranslationSheets)
            package.Workbook.Worksheets.Add(name).Cells[1, 1].Value = "Name";
        var sheet = package.Workbook.Worksheets["Translation Categories"];
        sheet.Cells["A1:I1"].LoadFromArrays(new[] { new object[] { "Name", "de Name", "de Description", "en Name", "en Description", "", "", "fr Name", "fr Description" } });
        // For Mains, German has a blank name and a description of one space, so no German row is
        // stored. English has a name, so it is stored with a blank description, which compares as
        // null.
        sheet.Cells["A2:I2"].LoadFromArrays(new[] { new object[] { "Mains", "", " ", "Main dishes", "", "", "", "Plats", "Chauds" } });
        // For Drinks, the German name is blank but the description "Kalt" is not, so a row is
        // still stored, with an empty name. A language is skipped only when both of its cells are
        // blank.
        sheet.Cells["A3:C3"].LoadFromArrays(new[] { new object[] { "Drinks", "", "Kalt" } });

        await Import(client, package);

        Assert.Equal(new (TranslationEntityType, string, string, string, string?)[]
        {
            (TranslationEntityType.Category, "Drinks", "de", "", "Kalt"),
            (TranslationEntityType.Category, "Mains", "en", "Main dishes", null),
        }, StoredTranslations(app));
    }

    [Fact]
    public async Task LoadProducts_TranslatesTheEnabledProducts()
    {
        using var app = new ShopApp();
        AddTranslatedMenu(app);
        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<ProductBusinessLogic>();

        // Only the enabled Burger comes back. Its name, its description, its group label and its
        // option name are replaced by the German translations.
        var product = Assert.Single(await logic.LoadProducts("de"));

        var group = Assert.Single(product.ProductModifierGroups).ModifierGroup;
        Assert.Equal(("Hamburger", "Rind", "Soße"), (product.Name, product.Description, group.Label));
        Assert.Equal("Tomatenketchup", Assert.Single(group.GetAllModifierOptionsIncludingBase()).Name);

        using var untranslated = app.ShopRequest();
        // A language code of a single space matches no translation, so the stored names come back
        // unchanged.
        var stored = Assert.Single(await untranslated.ServiceProvider.GetRequiredService<ProductBusinessLogic>().LoadProducts(" "));
        Assert.Equal(("Burger", "Sauce"), (stored.Name, stored.ProductModifierGroups.Single().ModifierGroup.Label));
    }
}
