/*
 * Maps routes that list the available language codes and that export and import translations in
 * bulk as an Excel workbook. Listing reads flag entries from the repository and reduces them to
 * distinct codes. Export and import hand the file work to injected handlers resolved from services
 * and only shape the HTTP response.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http.HttpResults;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using System.Diagnostics.CodeAnalysis;
using MenuOnlineFendanix.services.Export;
using MenuOnlineFendanix.services.Import;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OutputCaching;
using Microsoft.AspNetCore.Http;
using System.Data;
using ESCPOS_NET.Printers;

namespace MenuOnlineFendanix.Endpoints
{
    public static class TranslationsEndpoints
    {
        public static RouteGroupBuilder MapTranslations(this RouteGroupBuilder group)
        {
            group.MapGet("/", GetLanguages);
            // Antiforgery is turned off on both file routes, because in ASP.NET Core minimal APIs
            // a route that reads an IFormFile otherwise requires an antiforgery token.
            group.MapGet("/bulkTranslationsExport", ExportTranslationsFile).DisableAntiforgery();
            group.MapPost("/bulkTranslationsImport", ImportTranslationsFile).DisableAntiforgery();

            return group;
        }

        static async Task<Ok<List<string>>> GetLanguages
            (IRepositoryTranslations repository, IMapper mapper, string shopId)
        {
            var translations = await repository.GetAllFlagsFrontEnd();

            // Several translation rows can share a language, so Distinct collapses them: codes en,
            // en, es come back as en, es, in first-seen order.
            var flagsCode = mapper.Map<List<TranslationDTO>>(translations).Select(x=>x.LanguageCode).Distinct().ToList();

            return TypedResults.Ok(flagsCode);
        }

        [Produces("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")]
        static async Task<IResult> ExportTranslationsFile([FromServices] ITranslationBulkExportHandler translationBulkExportHandler, 
            HttpContext context, string shopId)

        {
            var exportStream = await translationBulkExportHandler.Export();
            // The handler's stream may be left positioned at its end after writing. Rewinding it
            // makes the file response send the workbook from its first byte.
            exportStream.Position = 0;
            context.Response.Headers.Add("Content-Disposition", "attachment; filename=export_translations.xlsx");
            context.Response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            return Results.File(exportStream, 
                "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                "export_translations.xlsx");
        }

        public static async Task<IResult> ImportTranslationsFile(IFormFile file,
            [FromServices] ITranslationBulkImportHandler translationBulkImportHandler, string shopId)
        {
            var ok = await translationBulkImportHandler.Import(file);

            // The import result is written into a plain-text body after the prefix "OK = ", and
            // the status is 200 whatever that result is.
            return Results.Text("OK = " + ok);
        }

    }
}
