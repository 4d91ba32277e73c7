/*
 * Reads modifier groups from the store context without includes, so base groups and options stay
 * unloaded.
 */
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryModifierGroups : IRepositoryModifierGroups
    {
        private readonly ApplicationDbContext context;

        public RepositoryModifierGroups(ApplicationDbContext context)
        {
            this.context = context;
        }

        public async Task<List<ModifierGroup>> GetAll()
        {
            return await context.ModifierGroups.OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<ModifierGroup?> GetById(int id)
        {
            // Returns null when no group has the id; the result is tracked, so changes to it are
            // saved with the context.
            return await context.ModifierGroups.FirstOrDefaultAsync(x => x.Id == id);
        }
    }
}
