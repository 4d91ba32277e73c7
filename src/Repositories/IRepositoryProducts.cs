/*
 * Product data access: full and enabled-only lists, lookup by id or name, an existence check, an
 * update and image linking.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryProducts
    {
        Task<List<Product>> GetAll();
        Task<List<Product>> GetAllEnabled();
        Task<Product?> GetById(int id);
        Task<Product?> FindByName(string name);
        Task<bool> IfExists(int id);
        Task Update(Product product);
        Task AssignImages(int productId, List<int> imageIds);
    }
}
