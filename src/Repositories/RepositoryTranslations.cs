/*
 * Stores and queries translation rows, each tied to an entity type, entity id and language code.
 * Queries filter by one entity, by type and language, or by language across the product-related
 * types. Each write method saves immediately. The flag methods list language codes either as
 * distinct values or as full rows ordered by code.
 */
using AutoMapper;
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.Entities;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace MenuOnlineFendanix.Repositories
{
    public class RepositoryTranslations : IRepositoryTranslations
    {
        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        private readonly HttpContext _httpContext;

        public RepositoryTranslations(ApplicationDbContext context, IHttpContextAccessor httpContextAccessor,
            IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
            _httpContext = httpContextAccessor.HttpContext;
        }

        public async Task<List<Translation>> GetByEntityTypeAndEntityId(TranslationEntityType entityType, int entityId)
        {
            // Returns the translations in every language for one entity, or an empty list when
            // there are none.
            var translations = await _context.Translations
                .Where(x => x.EntityId == entityId && x.TranslationEntityType == entityType).ToListAsync();
            return translations;
        }

        public async Task<IReadOnlyCollection<Translation>> GetAll()
        {
            // Ordered by Id so repeated calls return rows in the same order.
            var translations = await _context.Translations.OrderBy(x => x.Id).ToListAsync();
            return translations;
        }

        /// <summary>
        /// Entity types fetched together by GetAllForProductsAndDependentObjects; EF Core turns
        /// Contains on this set into an IN condition in the SQL query.
        /// </summary>
        private static readonly HashSet<TranslationEntityType> allProductRelatedTranslationEntityTypes = new()
        {
            TranslationEntityType.Product,
            TranslationEntityType.ModifierGroup,
            TranslationEntityType.ModifierOption,
        };

        public async Task<IReadOnlyCollection<Translation>> GetAllByEntityTypeAndLanguageCode(TranslationEntityType entityType, string languageCode)
        {
            var allTranslations = await _context.Translations
                .Where(x => x.TranslationEntityType == entityType && x.LanguageCode == languageCode)
                .OrderBy(x => x.Id)
                .ToListAsync();
            return allTranslations;
        }

        public async Task<IReadOnlyCollection<Translation>> GetAllForProductsAndDependentObjects(string languageCode)
        {
            // No ordering is applied here, unlike the other list queries, so rows come in whatever
            // order the database returns.
            var allTranslations = await _context.Translations
                .Where(x =>
                    allProductRelatedTranslationEntityTypes.Contains(x.TranslationEntityType) &&
                    x.LanguageCode == languageCode)
                .ToListAsync();
            return allTranslations;
        }

        public async Task<int> Create(Translation translation)
        {
            // SaveChangesAsync sets the generated Id on the instance, which is then returned.
            _context.Add(translation);
            await _context.SaveChangesAsync();
            return translation.Id;
        }

        public async Task Update(Translation translation)
        {
            // Marks all properties as modified, so every column is written from the given
            // instance.
            _context.Update(translation);
            await _context.SaveChangesAsync();
        }

        public async Task Delete(Translation translation)
        {
            // Saves at once; a row no longer in the database makes the save fail.
            _context.Remove(translation);
            await _context.SaveChangesAsync();
        }

        public async Task DeleteRange(List<Translation> translations)
        {
            _context.RemoveRange(translations);
            await _context.SaveChangesAsync();
        }

        public async Task<List<string>> GetAllFlags()
        {
            // Yields each language code once; e.g. rows with codes en, fr, en give two codes.
            var flags = await _context.Translations
                .OrderBy(x => x.LanguageCode)
                .Select(x => x.LanguageCode)
                .Distinct()
                .ToListAsync();

            return flags;
        }

        public async Task<List<Translation>> GetAllFlagsFrontEnd()
        {
            // Returns every translation row ordered by language code, so a code appears once per
            // row, unlike GetAllFlags.
            var flags = await _context.Translations
                .OrderBy(x => x.LanguageCode)
                .ToListAsync();

            return flags;
        }
    }
}
