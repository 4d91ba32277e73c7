using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryProducts : IRepositoryProducts
    {
        private readonly ApplicationDbContext context;

        public RepositoryProducts(ApplicationDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Loads each product with its categories, modifier groups and variants.
        /// </summary>
        public async Task<List<Product>> GetAll()
        {
            return await context.Products
                .Include(x => x.ProductCategories).ThenInclude(x => x.Category)
                .Include(x => x.ProductModifierGroups).ThenInclude(x => x.ModifierGroup)
                .Include(x => x.ProductVariants).ThenInclude(x => x.Variant)
                .OrderBy(x => x.Id)
                .ToListAsync();
        }

        /// <summary>
        /// Loads the enabled products with their modifier groups and the options of each group and
        /// of its base group.
        /// </summary>
        public async Task<List<Product>> GetAllEnabled()
        {
            return await context.Products
                .Where(x => x.Enabled)
                .Include(x => x.ProductModifierGroups).ThenInclude(x => x.ModifierGroup).ThenInclude(x => x.ModifierOptions)
                .Include(x => x.ProductModifierGroups).ThenInclude(x => x.ModifierGroup).ThenInclude(x => x.ModifierGroupBase).ThenInclude(x => x.ModifierOptions)
                .OrderBy(x => x.Id)
                .ToListAsync();
        }

        public async Task<Product?> GetById(int id)
        {
            return await context.Products.FirstOrDefaultAsync(x => x.Id == id);
        }

        public async Task<Product?> FindByName(string name)
        {
            return await context.Products.AsNoTracking().FirstOrDefaultAsync(x => x.Name == name);
        }

        public async Task<bool> IfExists(int id)
        {
            return await context.Products.AsNoTracking().AnyAsync(x => x.Id == id);
        }

        public async Task Update(Product product)
        {
            context.Update(product);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// There is no image table: the image URL lives on Product.Image, so there is nothing to
        /// link and the product is left as it is.
        /// </summary>
        public Task AssignImages(int productId, List<int> imageIds)
        {
            return Task.CompletedTask;
        }
    }
}
