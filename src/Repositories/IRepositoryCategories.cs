/*
 * Category data access: reads, an existence check, an update and an image link call.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryCategories
    {
        Task<List<Category>> GetAll();
        Task<Category?> GetById(int id);
        Task<bool> IfExists(int id);
        Task Update(Category category);
        Task AssignImage(int categoryId, int imageId);
    }
}
