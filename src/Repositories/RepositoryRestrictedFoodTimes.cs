/*
 * Reads and writes restricted food time entries, looked up by id or by category. Create and
 * DeleteRange go through the change tracker and save, while Delete runs a direct bulk delete in
 * the database and IfExists checks presence without tracking.
 */
using AutoMapper;
using MenuOnlineFendanix.Entities;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryRestrictedFoodTimes : IRepositoryRestrictedFoodTimes
    {
        private readonly ApplicationDbContext context;
        private readonly IMapper mapper;
        private readonly HttpContext httpContext;

        public RepositoryRestrictedFoodTimes(ApplicationDbContext context, IHttpContextAccessor httpContextAccessor,
            IMapper mapper)
        {
            this.context = context;
            this.mapper = mapper;
            httpContext = httpContextAccessor.HttpContext;
        }

        public async Task<int> Create(RestrictedFoodTimes restrictedFoodTimes)
        {
            // Zeroing the id makes the database generate it, so any incoming id is ignored; the
            // generated value is set on the instance by SaveChangesAsync and returned.
            restrictedFoodTimes.Id = 0;
            context.Add(restrictedFoodTimes);
            await context.SaveChangesAsync();
            return restrictedFoodTimes.Id;
        }
        public async Task Delete(int id)
        {
            // ExecuteDeleteAsync sends one DELETE statement without loading entities and takes
            // effect at once, bypassing the change tracker; an unknown id deletes nothing and
            // raises no error.
            await context.RestrictedFoodTimes.AsNoTracking().Where(x => x.Id == id).ExecuteDeleteAsync();
        }
        public async Task DeleteRange(List<RestrictedFoodTimes> restrictedFoodTimes)
        {
            // RemoveRange marks the given instances as deleted; they are removed when
            // SaveChangesAsync runs.
            context.RestrictedFoodTimes.RemoveRange(restrictedFoodTimes); await context.SaveChangesAsync();
        }

        public async Task<List<RestrictedFoodTimes>> GetAllByCategory(int categoryId)
        {
            // Results are tracked by the context, so they can be passed straight to DeleteRange.
            var restricteds = await context.RestrictedFoodTimes.Where(x => x.CategoryId.Equals(categoryId)).ToListAsync();
                    
            return restricteds;
        }
        public async Task<bool> IfExists(int id)
        {
            return await context.RestrictedFoodTimes.AsNoTracking().AnyAsync(x => x.Id == id);
        }

    }
}
