using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryModifierOptions
    {
        Task<List<ModifierOption>> GetAll();
        /// <summary>
        /// The shaper lets the caller add includes to the query before it runs.
        /// </summary>
        Task<List<ModifierOption>> GetByIds(IEnumerable<int> ids, Func<IQueryable<ModifierOption>, IQueryable<ModifierOption>> shapeQuery);
        IQueryable<ModifierOption> PrecacheModifierGroups(IQueryable<ModifierOption> query);
    }
}
