/*
 * Site settings contract: read the settings record, which may be null, update it, or fetch a
 * record by its exact name.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositorySiteSettings
    {
        Task<SiteSettings?> GetAll();
        Task Update(SiteSettings siteSettings);
        Task<SiteSettings?> GetByExactName(string name);
    }
}
