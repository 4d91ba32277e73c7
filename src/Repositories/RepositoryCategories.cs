using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryCategories : IRepositoryCategories
    {
        private readonly ApplicationDbContext context;

        public RepositoryCategories(ApplicationDbContext context)
        {
            this.context = context;
        }

        public async Task<List<Category>> GetAll()
        {
            return await context.Categories.OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<Category?> GetById(int id)
        {
            return await context.Categories.FirstOrDefaultAsync(x => x.Id == id);
        }

        public async Task<bool> IfExists(int id)
        {
            return await context.Categories.AsNoTracking().AnyAsync(x => x.Id == id);
        }

        public async Task Update(Category category)
        {
            context.Update(category);
            await context.SaveChangesAsync();
        }

        /// <summary>
        /// There is no image table: the icon URL lives on Category.Icon, so there is nothing to
        /// link and the category is left as it is.
        /// </summary>
        public Task AssignImage(int categoryId, int imageId)
        {
            return Task.CompletedTask;
        }
    }
}
