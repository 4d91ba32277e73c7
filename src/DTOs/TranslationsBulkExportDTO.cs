/*
 * Bundles a translation list with a product export object; both start non-null.
 */
namespace MenuOnlineFendanix.DTOs;

public class TranslationsBulkExportDTO {
    public List<TranslationDTO> Translations { get; set; } = new List<TranslationDTO>();
    public ProductBulkExportDTO Entities { get; set; } = new ProductBulkExportDTO();
}
