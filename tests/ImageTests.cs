/*
 * Tests for moving images out of a shop's store folder into the imgsprod and imgscat subfolders,
 * resizing them and linking their public URLs to products and categories. They go both through the
 * assignImagesFromFiles endpoint and through ProductBusinessLogic.UpdateProduct. Images are made
 * and measured with System.Drawing, and each test seeds entities through app.Db() before writing
 * files named after their ids. The keyed test derives a second host from the same ShopApp, so it
 * reads the same folders and database but has a compression key set.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace MenuOnlineFendanix.Tests;

public class ImageTests
{
    /// <summary>
    /// Encodes a blank bitmap of the given size as PNG bytes.
    /// </summary>
    private static byte[] Png(int width, int height)
    {
        using var bitmap = new Bitmap(width, height);
        using var stream = new MemoryStream();
        bitmap.Save(stream, ImageFormat.Png);
        return stream.ToArray();
    }

    private static Size SizeOf(string path)
    {
        // Image.FromFile keeps the file open while the image lives; disposing it here releases the
        // file.
        using var image = Image.FromFile(path);
        return image.Size;
    }

    /// <summary>
    /// The product starts without an image and the category without an icon, so any link seen later
    /// was set by the code under test.
    /// </summary>
    private static (Product product, Category category) AddProductAndCategory(ShopApp app)
    {
        using var db = app.Db();
        var product = new Product { Name = "Burger", Description = "Beef", Price = 5.5m };
        var category = new Category { Name = "Mains" };
        db.AddRange(product, category);
        db.SaveChanges();
        return (product, category);
    }

    [Fact]
    public async Task AssignImagesFromFiles_ResizesMovesAndLinksTheImages()
    {
        using var app = new ShopApp();
        var (product, category) = AddProductAndCategory(app);
        File.WriteAllBytes(Path.Combine(app.StoreFolder, $"prod{product.Id}_01.png"), Png(800, 600));
        // The capital P checks that the prefix is matched regardless of case. logo.png has no
        // known prefix and must stay where it is.
        File.WriteAllBytes(Path.Combine(app.StoreFolder, $"Prod{product.Id}_02.png"), Png(800, 600));
        File.WriteAllBytes(Path.Combine(app.StoreFolder, $"cat{category.Id}.png"), Png(800, 600));
        File.WriteAllBytes(Path.Combine(app.StoreFolder, "logo.png"), Png(800, 600));
        var client = app.CreateClient();

        var response = await client.PostAsync("/api/1/images/assignImagesFromFiles", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Empty(await response.Content.ReadAsStringAsync());
        // Scaling 800x600 to a width of 200 keeps the 4:3 ratio, giving 200x150 for products.
        // Categories get a width of 400, giving 400x300.
        Assert.Equal(new Size(200, 150), SizeOf(Path.Combine(app.StoreFolder, "imgsprod", $"prod{product.Id}_01.png")));
        Assert.Equal(new Size(200, 150), SizeOf(Path.Combine(app.StoreFolder, "imgsprod", $"Prod{product.Id}_02.png")));
        Assert.Equal(new Size(400, 300), SizeOf(Path.Combine(app.StoreFolder, "imgscat", $"cat{category.Id}.png")));
        Assert.Equal(new[] { "logo.png" }, Directory.GetFiles(app.StoreFolder).Select(Path.GetFileName));

        using var db = app.Db();
        var image = db.Products.Single().Image;
        // Both moved files belong to the same product, so either one may be the linked image.
        Assert.Contains(image, new[] { $"http://localhost/shop1/imgsprod/prod{product.Id}_01.png", $"http://localhost/shop1/imgsprod/Prod{product.Id}_02.png" });
        Assert.Equal($"http://localhost/shop1/imgscat/cat{category.Id}.png", db.Categories.Single().Icon);
        // The stored URL is absolute on localhost, so the test client can request it and expect
        // the moved file to be served as PNG.
        var served = await client.GetAsync(image);
        Assert.Equal(HttpStatusCode.OK, served.StatusCode);
        Assert.Equal("image/png", served.Content.Headers.ContentType!.MediaType);
    }

    [Fact]
    public async Task AssignImagesFromFiles_WithAKeyCompressesAGifIntoAPngAndLinksThePng()
    {
        using var app = new ShopApp();
        // UseSetting puts a first compression key into this derived host's configuration only; app
        // itself stays without one.
        using var keyed = app.WithWebHostBuilder(builder => builder.UseSetting("TinifySettings:TinyPngKeys:0", "key"));
        var (product, _) = AddProductAndCategory(app);
        using (var bitmap = new Bitmap(400, 300))
            bitmap.Save(Path.Combine(app.StoreFolder, $"prod{product.Id}.gif"), ImageFormat.Gif);
        var client = keyed.CreateClient();

        var response = await client.PostAsync("/api/1/images/assignImagesFromFiles", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Only the PNG is left, since the GIF was replaced. The product links the .png name, not
        // the .gif the file arrived as.
        Assert.Equal(new[] { $"prod{product.Id}.png" }, Directory.GetFiles(Path.Combine(app.StoreFolder, "imgsprod")).Select(Path.GetFileName));
        Assert.Empty(Directory.GetFiles(app.StoreFolder));
        using var db = app.Db();
        var image = db.Products.Single().Image;
        Assert.Equal($"http://localhost/shop1/imgsprod/prod{product.Id}.png", image);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(image)).StatusCode);
    }

    [Fact]
    public async Task AssignImagesFromFiles_LeavesFilesWithoutAKnownPrefixAndAnIdAboveZero()
    {
        using var app = new ShopApp();
        AddProductAndCategory(app);
        // prod0 has an id of zero, prodx has no number and menu3 has an unknown prefix. None of
        // them may be touched.
        var names = new[] { "prod0_01.png", "prodx.png", "menu3.png" };
        foreach (var name in names)
            File.WriteAllBytes(Path.Combine(app.StoreFolder, name), Png(80, 60));

        var response = await app.CreateClient().PostAsync("/api/1/images/assignImagesFromFiles", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Both sides are sorted because Directory.GetFiles returns files in no set order.
        Assert.Equal(names.Order(), Directory.GetFiles(app.StoreFolder).Select(Path.GetFileName).Order());
        Assert.All(names, name => Assert.Equal(new Size(80, 60), SizeOf(Path.Combine(app.StoreFolder, name))));
        Assert.False(Directory.Exists(Path.Combine(app.StoreFolder, "imgsprod")));
        using var db = app.Db();
        Assert.Null(db.Products.Single().Image);
    }

    [Fact]
    public async Task UpdateProduct_StoresTheImageAndTheFields()
    {
        using var app = new ShopApp();
        var (product, _) = AddProductAndCategory(app);
        // The 400x100 image is expected back at 200x50: the width of 200 keeps the 4:1 ratio.
        var image = Convert.ToBase64String(Png(400, 100));

        using (var request = app.ShopRequest())
        {
            var logic = request.ServiceProvider.GetRequiredService<ProductBusinessLogic>();
            await logic.UpdateProduct(new EditProductDTO
            {
                ProductId = product.Id, ImageAsBase64 = image, ImageExtension = "png",
                Name = "Cheeseburger", Description = "Beef and cheese", Price = 7m, Enabled = true,
            });
        }

        var moved = Path.Combine(app.StoreFolder, "imgsprod", $"prod{product.Id}.png");
        Assert.Equal(new Size(200, 50), SizeOf(moved));
        // The decoded image is written and then moved, so nothing may remain at the top of the
        // store folder.
        Assert.Empty(Directory.GetFiles(app.StoreFolder));
        using (var db = app.Db())
        {
            var stored = db.Products.Single();
            Assert.Equal(("Cheeseburger", "Beef and cheese", 7m, true), (stored.Name, stored.Description, stored.Price, stored.Enabled));
            Assert.Equal($"http://localhost/shop1/imgsprod/prod{product.Id}.png", stored.Image);
        }

        using (var request = app.ShopRequest())
        {
            var logic = request.ServiceProvider.GetRequiredService<ProductBusinessLogic>();
            // An empty name, a missing description and an unset price must leave the stored values
            // alone. Enabled = false is still applied, and the image link stays because no new
            // image is given.
            await logic.UpdateProduct(new EditProductDTO { ProductId = product.Id, Name = "", Enabled = false });
        }

        using (var db = app.Db())
        {
            var stored = db.Products.Single();
            Assert.Equal(("Cheeseburger", "Beef and cheese", 7m, false), (stored.Name, stored.Description, stored.Price, stored.Enabled));
            Assert.Equal($"http://localhost/shop1/imgsprod/prod{product.Id}.png", stored.Image);
        }
    }

    [Fact]
    public async Task UpdateProduct_OfAnUnknownIdThrowsBeforeAnyFileIsWritten()
    {
        using var app = new ShopApp();
        using var request = app.ShopRequest();
        var logic = request.ServiceProvider.GetRequiredService<ProductBusinessLogic>();

        // 42 names no product. The exception must be thrown before any file or folder is created,
        // which GetFileSystemEntries checks by finding the store folder empty.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => logic.UpdateProduct(new EditProductDTO
        {
            ProductId = 42, ImageAsBase64 = Convert.ToBase64String(Png(10, 10)), ImageExtension = "png", Name = "X",
        }));

        Assert.Empty(Directory.GetFileSystemEntries(app.StoreFolder));
    }
}
