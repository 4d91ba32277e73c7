using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryRestrictedFoodTimes
    {
        Task<List<RestrictedFoodTimes>> GetAllByCategory(int categoryId);
        Task<int> Create(RestrictedFoodTimes restrictedFoodTimes);
        /// <summary>
        /// Delete takes a category id, not a record id, unlike IfExists.
        /// </summary>
        Task Delete(int categoryId);
        Task DeleteRange(List<RestrictedFoodTimes> restrictedFoodTimes);
        Task<bool> IfExists(int id);
    }
}
