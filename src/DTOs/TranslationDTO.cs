/*
 * Carries one translation: its entity type, a language code, a translated name and description,
 * and the entity's name and text. Data annotation validation caps the lengths at 4, 500 and 1000
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.DTOs;

public class TranslationDTO {
    public int Id { get; set; }
    public TranslationEntityType TranslationEntityType { get; set; }

    /// <summary>
    /// Because the error flag is set, any code that uses EntityId fails to compile.
    /// </summary>
    [Obsolete("", error: true)]
    public int EntityId { get; set; }
    
    [StringLength(4)]
    public string LanguageCode { get; set; }
        
    [StringLength(500)]
    public string TranslatedName { get; set; }
    
    [StringLength(1000)]
    public string TranslatedDescription { get; set; }

    public string EntityName { get; set; }
    public string EntityText { get; set; }
}
