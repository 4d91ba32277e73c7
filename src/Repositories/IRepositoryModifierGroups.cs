/*
 * Reads modifier groups, either all of them or one by id.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryModifierGroups
    {
        Task<List<ModifierGroup>> GetAll();
        Task<ModifierGroup?> GetById(int id);
    }
}
