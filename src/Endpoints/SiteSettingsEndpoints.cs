/*
 * Exposes one GET route that loads every site setting from the repository, maps the entities to
 * DTOs with AutoMapper and returns them as a 200 JSON list.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http.HttpResults;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using System.Diagnostics.CodeAnalysis;

namespace MenuOnlineFendanix.Endpoints
{
    public static class SiteSettingsEndpoints
    {
        public static RouteGroupBuilder MapSiteSettings(this RouteGroupBuilder group)
        {
            group.MapGet("/", GetAll);
            return group;
        }

        static async Task<Ok<List<SiteSettingsDTO>>> GetAll
            (IRepositorySiteSettings repository, IMapper mapper, string shopId)
        {
            var siteSettings = await repository.GetAll();

            var siteSettingsDTO = mapper.Map<List<SiteSettingsDTO>>(siteSettings);

            return TypedResults.Ok(siteSettingsDTO);
        }
    }
}
