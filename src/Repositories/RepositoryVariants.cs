/*
 * Variant data access over the store context: create, read, update and delete, plus substring and
 * exact name lookups and a check for an unsaved id.
 */
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryVariants : IRepositoryVariants
    {
        private readonly ApplicationDbContext context;

        public RepositoryVariants(ApplicationDbContext context)
        {
            this.context = context;
        }

        public async Task<int> Create(Variant variant)
        {
            context.Add(variant);
            await context.SaveChangesAsync();
            // Returns the id that the database assigned during SaveChangesAsync.
            return variant.Id;
        }

        public async Task<List<Variant>> GetAll()
        {
            return await context.Variants.OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<Variant?> GetById(int id)
        {
            return await context.Variants.FirstOrDefaultAsync(x => x.Id == id);
        }

        public async Task<bool> IfExists(int id)
        {
            return await context.Variants.AsNoTracking().AnyAsync(x => x.Id == id);
        }

        public async Task Update(Variant variant)
        {
            context.Update(variant);
            await context.SaveChangesAsync();
        }

        public async Task Delete(int id)
        {
            // Deletes directly in the database, bypassing tracked entities; an unknown id deletes
            // nothing.
            await context.Variants.Where(x => x.Id == id).ExecuteDeleteAsync();
        }

        public async Task<List<Variant>> GetByName(string name)
        {
            // Substring match: "Veg" finds "Veggie", and an empty name matches every variant.
            return await context.Variants.Where(x => x.Name.Contains(name)).ToListAsync();
        }

        public async Task<Variant?> GetByExactName(string name)
        {
            // There is no OrderBy, so when names repeat, the database decides which variant comes
            // back.
            return await context.Variants.FirstOrDefaultAsync(x => x.Name == name);
        }

        public bool IsEmptyId(int value)
        {
            // 0 is the default of an int key before the database assigns one, so it marks a
            // variant that has not been saved yet.
            return value == 0;
        }
    }
}
