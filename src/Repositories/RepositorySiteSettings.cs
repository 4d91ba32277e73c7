/*
 * Reads and updates the site settings record. GetAll returns only the first row found, or null
 * when the table is empty, so the settings are handled as a single record.
 */
using AutoMapper;
using MenuOnlineFendanix.Entities;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositorySiteSettings : IRepositorySiteSettings
    {
        private readonly ApplicationDbContext context;
        private readonly IMapper mapper;
        private readonly HttpContext httpContext;

        public RepositorySiteSettings(ApplicationDbContext context, IHttpContextAccessor httpContextAccessor,
            IMapper mapper)
        {
            this.context = context;
            this.mapper = mapper;
            httpContext = httpContextAccessor.HttpContext;
        }
        public async Task Delete(int id)
        {
        }
        public async Task<SiteSettings> GetAll()
        {
            var siteSetting = await context.SiteSettings.FirstOrDefaultAsync();
            return siteSetting;
        }

        public async Task Update(SiteSettings siteSettings)
        {
            // Update marks every property of the given instance as modified, so the whole row is
            // written with the values it carries.
            context.Update(siteSettings);
            await context.SaveChangesAsync();

            return;
        }
        public async Task<SiteSettings> GetByExactName(string name)
        {
            // Compares name exactly against DefaultImage and returns the first matching row, or
            // null when none matches.
            var siteSetting = await context.SiteSettings.FirstOrDefaultAsync(a => a.DefaultImage == name);

            return siteSetting;
        }
    }
}
