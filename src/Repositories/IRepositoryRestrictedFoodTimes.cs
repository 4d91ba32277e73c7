/*
 * Contract for a category's restricted food times: list them by category id, create one, delete
 * one by id or a whole list at once, and check whether an id exists.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryRestrictedFoodTimes
    {
        Task<List<RestrictedFoodTimes>> GetAllByCategory(int categoryId);
        Task<int> Create(RestrictedFoodTimes restrictedFoodTimes);
        Task Delete(int id);
        Task DeleteRange(List<RestrictedFoodTimes> restrictedFoodTimes);
        Task<bool> IfExists(int id);
    }
}
