/*
 * Replaces every stored translation with those in an import container. Import passes the
 * container's list to ImportTranslations, which works inside one transaction: it deletes all rows,
 * maps each DTO to a new Translation entity copying its five fields, saves them, then commits.
 */
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Helpers;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.BusinessLogic.Import
{
    public class TranslationBulkImportBusinessLogic
    {
        private readonly ApplicationDbContext context;
        public TranslationBulkImportBusinessLogic(ApplicationDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Only the Translations list of the container is used, and any exception from the import
        /// is rethrown to the caller.
        /// </summary>
        public async Task Import(TranslationBulkImportDTO importContainer)
        {
            try
            {
                await ImportTranslations(importContainer.Translations);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task ImportTranslations(List<TranslationDTO> translationsFromFile)
        {
            // ExecuteDelete runs its delete directly against the database as soon as it is called,
            // so the delete and the insert share one transaction: a failure before the commit
            // leaves the old translations in place.
            using var transaction = await context.Database.BeginTransactionAsync();
            context.Translations.ExecuteDelete();

            var translations = translationsFromFile.Select(dto => new Translation()
            {
                TranslationEntityType = dto.TranslationEntityType,
                EntityText = dto.EntityText,
                LanguageCode = dto.LanguageCode,
                TranslatedName = dto.TranslatedName,
                TranslatedDescription = dto.TranslatedDescription

            }).ToList();

            // An empty list skips saving, but the commit still runs, so the table ends up empty.
            if (translations.Count > 0)
            {
                context.Translations.AddRange(translations);
                await context.SaveChangesAsync();
            }

            await transaction.CommitAsync();
        }
    }
}
