/*
 * Wraps translations for bulk import; the list starts empty.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.DTOs;

public class TranslationBulkImportDTO {
    public List<TranslationDTO> Translations { get; set; } = new List<TranslationDTO>();
}
