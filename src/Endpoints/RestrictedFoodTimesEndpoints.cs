/*
 * Maps HTTP routes that list, bulk-create and delete restricted food time entries by category,
 * plus a diagnostic route that reports the server's local time zone. Each handler gets the
 * repository, and AutoMapper where DTO conversion is needed, through minimal API parameter
 * binding, then returns a typed result. Deletion by id checks that the entry exists before
 * removing it. Deletion by category loads that category's entries and removes them as one range.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http.HttpResults;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using System.Diagnostics.CodeAnalysis;

namespace MenuOnlineFendanix.Endpoints
{
    public static class RestrictedFoodTimesEndpoints
    {
        /// <summary>
        /// Routes are relative to the group passed in. The int constraints mean a non-numeric id or
        /// category segment fails to match a route instead of reaching the handlers.
        /// </summary>
        public static RouteGroupBuilder MapRestrictedFoodTimes(this RouteGroupBuilder group)
        {
            group.MapGet("/ByCategory/{categoryId:int}", GetRestrictedFoodTimes);

            group.MapPost("/", CreateRestrictedFoodTimes);

            group.MapDelete("/{id:int}", DeleteRFT);

            // Route values bind case-insensitively, so the {CategoryId} segment fills the
            // categoryId parameter.
            group.MapDelete("/ByCategory/{CategoryId:int}", DeleteRFTByCategory);

            group.MapGet("/utcinfo", GetUTCInfo);

            return group;
        }
        static async Task<Results<NotFound, NoContent>> DeleteRFT
            (int id, IRepositoryRestrictedFoodTimes repository, string shopId)      
        {
            // Checking existence first lets an unknown id return 404 instead of being passed to
            // Delete.
            var exists = await repository.IfExists(id); 

            if (!exists)
            {
                return TypedResults.NotFound();
            }

            await repository.Delete(id);

            return TypedResults.NoContent();
        }

        static async Task<Results<NotFound, NoContent>> DeleteRFTByCategory
            (int categoryId, IRepositoryRestrictedFoodTimes repository, string shopId)       
        {
            // Whatever list the category lookup yields is handed to DeleteRange, and 204 is
            // returned whether or not any entries were found.
            var restrictedFoodTimes = await repository.GetAllByCategory(categoryId);

            await repository.DeleteRange(restrictedFoodTimes);

            return TypedResults.NoContent();

        }

        /// <summary>
        /// Writes the full zone details and the current offset to the console, but the response
        /// string carries only the id, display name, standard name and base offset.
        /// </summary>
        static async Task<Ok<string>> GetUTCInfo()
        {
            // Get the local time zone
            TimeZoneInfo localZone = TimeZoneInfo.Local;

            // Display basic information about the local time zone
            Console.WriteLine("Local Time Zone Information:");
            Console.WriteLine("----------------------------");
            Console.WriteLine($"ID: {localZone.Id}");
            Console.WriteLine($"Display Name: {localZone.DisplayName}");
            Console.WriteLine($"Standard Name: {localZone.StandardName}");
            Console.WriteLine($"Daylight Saving Name: {localZone.DaylightName}");
            Console.WriteLine($"Base UTC Offset: {localZone.BaseUtcOffset}");
            Console.WriteLine($"Supports Daylight Saving Time: {localZone.SupportsDaylightSavingTime}");

            // Display the local time using DateTimeOffset
            DateTimeOffset localTime = DateTimeOffset.Now;
            Console.WriteLine($"\nCurrent Local Time (DateTimeOffset): {localTime}");
            Console.WriteLine($"Offset from UTC: {localTime.Offset}");

            return TypedResults.Ok($"ID: {localZone.Id} ----- Display Name: {localZone.DisplayName} ----- Standard Name: {localZone.StandardName} ----- Base UTC Offset: {localZone.BaseUtcOffset}");
        }


        static async Task<Ok<List<RestrictedFoodTimesDTO>>> GetRestrictedFoodTimes
            (IRepositoryRestrictedFoodTimes repository, IMapper mapper, int shopId = 0, int categoryId = 0)
        {

            // categoryId comes from the route segment. The returned list is mapped element by
            // element into DTOs, so a category with no entries gives 200 with an empty array.
            var restrictedFoodTimess = await repository.GetAllByCategory(categoryId);

            var restrictedFoodTimesDTO = mapper.Map<List<RestrictedFoodTimesDTO>>(restrictedFoodTimess);

            return TypedResults.Ok(restrictedFoodTimesDTO);
        }

        static async Task<Ok> CreateRestrictedFoodTimes
            (List<RestrictedFoodTimesDTO> createRestrictedFoodTimesDTO, 
            IRepositoryRestrictedFoodTimes repository, IMapper mapper, string shopId)
        { 

            var restrictedFoodTimesDTO = new RestrictedFoodTimesDTO();
            // Entries are mapped and created one at a time in request order. An empty list creates
            // nothing and still returns 200 with no body.
            foreach (var dto in createRestrictedFoodTimesDTO)
            {
                var restrictedFoodTimes = mapper.Map<RestrictedFoodTimes>(dto);

                await repository.Create(restrictedFoodTimes);

                restrictedFoodTimesDTO = mapper.Map<RestrictedFoodTimesDTO>(restrictedFoodTimes);
            }

            return TypedResults.Ok();         
        }

    }
}
