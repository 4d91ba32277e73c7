/*
 * Reads modifier options from the store context. GetAll always loads each option's group, while
 * GetByIds lets the caller shape the query, for example with PrecacheModifierGroups.
 */
using MenuOnlineFendanix.Entities;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryModifierOptions : IRepositoryModifierOptions
    {
        private readonly ApplicationDbContext context;

        public RepositoryModifierOptions(ApplicationDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Each option comes with its ModifierGroup, which the export reads.
        /// </summary>
        public async Task<List<ModifierOption>> GetAll()
        {
            return await PrecacheModifierGroups(context.ModifierOptions).OrderBy(x => x.Id).ToListAsync();
        }

        public async Task<List<ModifierOption>> GetByIds(IEnumerable<int> ids, Func<IQueryable<ModifierOption>, IQueryable<ModifierOption>> shapeQuery)
        {
            // Copies the ids once, so the query gets a list it can translate to an IN test; an
            // empty list yields no options.
            var idList = ids.ToList();
            // The shaper runs after the id filter; pass PrecacheModifierGroups to load the groups,
            // or x => x to load none.
            return await shapeQuery(context.ModifierOptions.Where(x => idList.Contains(x.Id))).ToListAsync();
        }

        public IQueryable<ModifierOption> PrecacheModifierGroups(IQueryable<ModifierOption> query)
        {
            return query.Include(x => x.ModifierGroup);
        }
    }
}
