/*
 * Maps one POST route that asks ImagesBusinessLogic to assign categories to images for the given
 * shop id, then returns 200 with no body. Antiforgery checks are turned off for this route.
 */
using AutoMapper;
using ESCPOS_NET;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.DTOs;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using MenuOnlineFendanix.Repositories;

namespace MenuOnlineFendanix.Endpoints
{
    public static class ImageEndpoints
    {
        private static readonly string container = "images";

        public static RouteGroupBuilder MapImages(this RouteGroupBuilder group)
        {

            group.MapPost("/assignImagesFromFiles", AssignImagesFromFiles).DisableAntiforgery();

            return group;

            static async Task<Ok> AssignImagesFromFiles(string shopId, ImagesBusinessLogic imagesBusinessLogic)
            {
                await imagesBusinessLogic.AssignCategoriesToImages(shopId);

                return TypedResults.Ok();
            }
        }
    }
}
