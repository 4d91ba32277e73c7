/*
 * Serves dashboard read routes and a product reordering route on a route group supplied by the
 * caller. Handlers get DashboardBusinessLogic or IRepositoryProducts from dependency injection,
 * and reordering loads, edits and writes back each product through the repository.
 */
using AutoMapper;
using ESCPOS_NET;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Repositories;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;

namespace MenuOnlineFendanix.Endpoints
{
    public static class DashboardEndpoints
    {
        /// <summary>
        /// Adds five routes to the given group and returns the same group so calls can be chained.
        /// Antiforgery is turned off only on the four GET routes.
        /// </summary>
        public static RouteGroupBuilder MapDashboard(this RouteGroupBuilder group)
        {
            group.MapGet("/", GetAll).DisableAntiforgery();
            group.MapGet("/productsList", GetProductsList).DisableAntiforgery();
            group.MapGet("/productsOrderByCat", GetProductsOrderByCat).DisableAntiforgery();
            group.MapGet("/Settings", GetAllSettings).DisableAntiforgery();
            group.MapPut("/saveProdOrdering", UpdateProdOrdering);


            return group;

            // Calls GetAll with no arguments. shopId is a non-nullable int, so it must still be
            // present and numeric to bind.
            static async Task<IResult> GetAll(DashboardBusinessLogic dashboardBusinessLogic, int shopId)
            {
                var dashboardDto = await dashboardBusinessLogic.GetAll();

                return TypedResults.Ok(dashboardDto);
            }

            static async Task<Ok<List<ProductDashboardListDTO>>> GetProductsList(IRepositoryProducts productRepository, string shopId = "0")
            {
                var products = await productRepository.GetAll();

                // Maps every product the repository returns, with no shop filter, to id, name,
                // price, description and image.
                var productList = products.Select(p => new ProductDashboardListDTO
                {
                    Id = p.Id,
                    Name = p.Name,
                    Price = p.Price,
                    Description = p.Description,
                    Image = p.Image
                }).ToList();
                return TypedResults.Ok(productList);
            }

            static async Task<IResult> GetProductsOrderByCat(IRepositoryProducts productRepository, string shopId = "0", int catId = 0)
            {
                var products = await productRepository.GetAll();

                // Filtering runs in memory after all products are loaded. A product is kept only
                // if its category links are non-null and one matches catId, so the default 0
                // matches only products linked to category 0.
                var productList = products.Where(p => p.ProductCategories != null && p.ProductCategories.Any(pc => pc.CategoryId == catId)).Select(p => new ProductDashboardListByCatDTO
                {
                    Id = p.Id,
                    Name = p.Name,
                    Ordering = p.Ordering,
                    Image = p.Image
                }).ToList();

                // No match gives 204 instead of 200 with an empty array.
                if (productList.Count == 0)
                {
                    return Results.NoContent();
                }

                return Results.Ok(productList);
            }

            static Task<IResult> GetAllSettings(DashboardBusinessLogic dashboardBusinessLogic, int shopId)
            {
                // Returns a fixed one-element list holding a single language entry under the key
                // sp. The business logic is not used.
                List<object> listObject = new List<object>() { new {
                    sp = new
                    {
                        code = "sp",
                        name = "Español",
                        img = "sp.png"
                    }}  };


                IResult result = TypedResults.Ok(listObject);
                return Task.FromResult(result);
            }
    }

        /// <summary>
        /// Sets orderings in request order, with one read and one Update per item. An unknown id
        /// stops the loop with 404, after the earlier items were already updated. An empty list
        /// returns 204.
        /// </summary>
        private static async Task<Results<NoContent, NotFound>> UpdateProdOrdering(List<ProductDashboardUpdateOrderingDTO> updates, IRepositoryProducts productRepository, int shopId)
        {
            foreach (var update in updates)
            {
                var product = await productRepository.GetById(update.Id);
                if (product is null)
                {
                    return TypedResults.NotFound();
                }
                product.Ordering = update.Ordering;
                await productRepository.Update(product);
            }
           return TypedResults.NoContent();
        }
    } 
}
