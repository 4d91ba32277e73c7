/*
 * Variant repository contract with asynchronous create, list, fetch, update and delete by integer
 * id, an existence check, a list-returning name lookup and a single-result exact-name lookup, plus
 * the obsolete IsEmptyId from IRepositoryBase.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryVariants : IRepositoryBase
    {
        Task<int> Create(Variant variant);
        Task<List<Variant>> GetAll();
        Task<Variant?> GetById(int id);
        Task<bool> IfExists(int id);
        Task Update(Variant variant);
        Task Delete(int id);
        Task<List<Variant>> GetByName(string name);
        Task<Variant?> GetByExactName(string name);
    }
}
