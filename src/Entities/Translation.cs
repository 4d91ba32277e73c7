/*
 * Stores one translated name and description for an entity, identified by entity type and id plus
 * a language code of at most four characters.
 */
using MenuOnlineFendanix.Entities;
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class Translation
    {
        public int Id { get; set; }

        // Tipo de entidad a traducir
        public TranslationEntityType TranslationEntityType { get; set; }

        public int EntityId { get; set; }

        [StringLength(4)] 
        public string LanguageCode { get; set; }

        [StringLength(500)] 
        public string TranslatedName { get; set; }

        [StringLength(1000)] 
        public string TranslatedDescription { get; set; }

        /// <summary>
        /// Unlike the other text fields, EntityText carries no length limit.
        /// </summary>
        public string EntityText { get; set; }
    }
}
