/*
 * Translation repository contract: lookups by entity type and id or by entity type and language
 * code, create, update and delete, flag listings, and a per-language bulk read covering products
 * and their dependent objects.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryTranslations
    {
        Task<List<Translation>> GetByEntityTypeAndEntityId(TranslationEntityType entityType, int entityId);
        Task<IReadOnlyCollection<Translation>> GetAll();
        Task<IReadOnlyCollection<Translation>> GetAllByEntityTypeAndLanguageCode(TranslationEntityType entityType, string languageCode);
        Task<int> Create(Translation translation);        
        Task Update(Translation translation);
        Task Delete(Translation translation);
        Task DeleteRange(List<Translation> translations);
        /// <summary>
        /// Flags come back here as plain strings, while GetAllFlagsFrontEnd returns whole
        /// Translation records.
        /// </summary>
        Task<List<string>> GetAllFlags();
        Task<List<Translation>> GetAllFlagsFrontEnd();
        Task<IReadOnlyCollection<Translation>> GetAllForProductsAndDependentObjects(string languageCode);
    }    
}
