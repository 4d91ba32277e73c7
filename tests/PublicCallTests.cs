/*
 * Tests for services reached without a controller: the product Excel export, image compression,
 * file storage under the web root, the per-language JSON upload, translations and the pagination
 * header. Most resolve services from a ShopApp request scope or the root provider. The upload and
 * translation tests run outside an app and undo their side effects in finally blocks.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.services;
using MenuOnlineFendanix.services.Export;
using MenuOnlineFendanix.Utilities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;

namespace MenuOnlineFendanix.Tests;

public class PublicCallTests
{
    [Fact]
    public async Task ProductExport_WritesTheProductSheetsAndTheTranslationSheets()
    {
        using var app = new ShopApp();
        // Seeds one disabled burger linked to a sauce group with one option, a Large variant and a
        // Mains category, all saved through the join entities.
        using (var db = app.Db())
        {
            var sauce = new ModifierGroup { Label = "Sauce", OptionsGroup = "sauces" };
            var burger = new Product { Name = "Burger", Price = 5.5m, Enabled = false };
            db.Add(new ProductModifierGroup { Product = burger, ModifierGroup = sauce });
            db.Add(new ModifierOption { Name = "Ketchup", ModifierGroup = sauce });
            db.Add(new ProductVariant { Product = burger, Variant = new Variant { Name = "Large" } });
            db.Add(new ProductCategory { Product = burger, Category = new Category { Name = "Mains" } });
            db.SaveChanges();
        }
        using var request = app.ShopRequest();

        using var stream = await request.ServiceProvider.GetRequiredService<IProductBulkExportHandler>().Export();

        using var package = new ExcelPackage(stream);
        var sheets = package.Workbook.Worksheets;
        // Eleven sheets: six data sheets followed by five translation sheets, in this order.
        Assert.Equal(new[] { "Modifier Groups", "Modifier Options", "Variants", "Categories", "ProdVariants", "Products", "Translation Modifier Groups",
            "Translation Modifier Options", "Translation Variants", "Translation Categories", "Translation Products" }, sheets.Select(s => s.Name));
        var product = sheets["Products"];
        // Row 1 is the header, so row 2 holds the burger: its name in column 2, its price as a
        // double in 4, its category in 9 and an x in 16.
        Assert.Equal(new object[] { "Burger", 5.5, "Mains", "x" }, new[] { product.Cells[2, 2].Value, product.Cells[2, 4].Value, product.Cells[2, 9].Value, product.Cells[2, 16].Value });
        // Column 11 of the group sheet is headed by the product's name, and the x in the sauce's
        // row links the two.
        Assert.Equal(new object[] { "Sauce", "Burger", "x" }, new[] { sheets["Modifier Groups"].Cells[2, 4].Value, sheets["Modifier Groups"].Cells[1, 11].Value, sheets["Modifier Groups"].Cells[2, 11].Value });
        Assert.Equal(new object[] { "Ketchup", "sauces" }, new[] { sheets["Modifier Options"].Cells[2, 2].Value, sheets["Modifier Options"].Cells[2, 5].Value });
        Assert.Equal(new object[] { "Burger", "Large" }, new[] { sheets["ProdVariants"].Cells[2, 1].Value, sheets["ProdVariants"].Cells[2, 2].Value });
        Assert.Equal("Mains", sheets["Categories"].Cells[2, 2].Value);
    }

    [Fact]
    public void Tinify_TurnsAGifIntoAPngWithAKeyAndDoesNothingWithout()
    {
        using var app = new ShopApp();
        using var keyed = app.WithWebHostBuilder(builder => builder.UseSetting("TinifySettings:TinyPngKeys:0", "key"));
        var gif = Path.Combine(app.Folder, "logo.gif");
        using (var bitmap = new Bitmap(4, 4))
            bitmap.Save(gif, ImageFormat.Gif);
        var renamed = new List<(string, string)>();

        // Without a key, the compressor renames nothing and leaves the GIF in place.
        app.Services.GetRequiredService<IImageCompressor>().CompressImages(new[] { new FileInfo(gif) }, (from, to) => renamed.Add((from, to)));
        Assert.Empty(renamed);
        Assert.True(File.Exists(gif));

        var broken = Path.Combine(app.Folder, "broken.png");
        File.WriteAllText(broken, "no image");
        // The broken file comes first in the list, so its failure must not stop the GIF after it.
        // The broken file stays unchanged, and no rename is reported for it.
        keyed.Services.GetRequiredService<IImageCompressor>().CompressImages(new[] { new FileInfo(broken), new FileInfo(gif) }, (from, to) => renamed.Add((from, to)));
        var png = Path.Combine(app.Folder, "logo.png");
        // The callback reports the old and new paths, GIF to PNG in the same folder, and the GIF
        // is gone afterwards.
        Assert.Equal((gif, png), Assert.Single(renamed));
        Assert.Equal("no image", File.ReadAllText(broken));
        Assert.False(File.Exists(gif));
        using var image = Image.FromFile(png);
        Assert.Equal(ImageFormat.Png, image.RawFormat);
    }

    [Fact]
    public async Task LocalStorage_StoresCopiesAndDeletesFilesUnderTheWebRoot()
    {
        using var app = new ShopApp();
        using var request = app.ShopRequest();
        var storage = request.ServiceProvider.GetRequiredService<IFileStorage>();
        // Builds an upload from text. Named File, this local function hides System.IO.File, hence
        // the full names below.
        IFormFile File(string name, string text) => new FormFile(new MemoryStream(Encoding.UTF8.GetBytes(text)), 0, text.Length, "file", name);

        var url = await storage.Storage("menus", File("menu.v2.png", "one"));

        // The stored name is the part before the first dot, a dash and 11 hex characters, keeping
        // the last extension.
        Assert.Matches(@"^http://localhost/menus/menu-[0-9a-f]{11}\.png$", url);
        var stored = Path.Combine(app.WebRoot, "menus", Path.GetFileName(url));
        Assert.Equal("one", System.IO.File.ReadAllText(stored));
        Assert.True(await storage.Exists("menus", url));
        Assert.Equal("http://localhost/menus/copy.png", await storage.Copy("menus", url, "copy.png"));
        Assert.Equal("one", System.IO.File.ReadAllText(Path.Combine(app.WebRoot, "menus", "copy.png")));
        // A target name that climbs out of the folder is refused with an empty string.
        Assert.Equal(string.Empty, await storage.Copy("menus", url, "../outside.png"));

        // Edit stores the new file under a new name and deletes the file at the old URL.
        var edited = await storage.Edit(url, "menus", File("new.png", "two"));

        Assert.False(await storage.Exists("menus", url));
        Assert.Equal("two", System.IO.File.ReadAllText(Path.Combine(app.WebRoot, "menus", Path.GetFileName(edited))));
        await storage.Delete(edited, "menus");
        Assert.False(await storage.Exists("menus", edited));
    }

    [Fact]
    public void FtpUpload_WritesAJsonFilePerLanguageAndItsBackup()
    {
        var domain = "test-" + Guid.NewGuid().ToString("N");
        // A unique domain keeps test runs apart. The path is resolved against the current
        // directory, and the folder is removed in the finally block.
        var site = Path.GetFullPath($"../webroot.example/Json/{domain}");
        try
        {
            var upload = new FTPUpload(new SiteSettings { DomainName = domain });

            // Writes sitecontent/Menu_{lang}.json for each entry and copies both files into one
            // Backup_ folder under backups, whose name ends in ten digits.
            upload.FTPUploadFilesByLanguages("Menu", new Dictionary<string, string> { ["en"] = "[1]", ["de"] = "[2]" });

            Assert.Equal("[1]", File.ReadAllText(Path.Combine(site, "sitecontent", "Menu_en.json")));
            Assert.Equal("[2]", File.ReadAllText(Path.Combine(site, "sitecontent", "Menu_de.json")));
            var backup = Assert.Single(Directory.GetDirectories(Path.Combine(site, "sitecontent", "backups")));
            Assert.Matches(@"Backup_\d{10}$", backup);
            Assert.Equal(new[] { "Menu_de.json", "Menu_en.json" }, Directory.GetFiles(backup).Select(Path.GetFileName).Order());
        }
        finally
        {
            Directory.Delete(site, true);
        }
    }

    [Fact]
    public void TranslationManager_ReadsTheStringsResource()
    {
        // Both cultures are saved here and restored afterwards, so the language change does not
        // leak into later tests on this thread.
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        try
        {
            TranslationManager.ChangeLanguage("es");

            Assert.Equal("es", CultureInfo.CurrentUICulture.Name);
            Assert.Equal("Total", TranslationManager.GetTranslation("Total"));
            // An unknown key returns null, not the key itself.
            Assert.Null(TranslationManager.GetTranslation("NoSuchString"));
        }
        finally
        {
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture);
        }
    }

    [Fact]
    public async Task PaginationHeader_IsTheQuerysCount()
    {
        using var app = new ShopApp();
        using var db = app.Db();
        db.AddRange(new Product { Name = "Burger" }, new Product { Name = "Cola" }, new Product { Name = "Soup" });
        db.SaveChanges();
        var context = new DefaultHttpContext();

        // The header counts the filtered query, two of the three products, and is written as a
        // string.
        await context.InsertParametersPaginationHeader_old(db.Products.Where(p => p.Name != "Soup"));

        Assert.Equal("2", context.Response.Headers["totalRecords"]);
    }
}
