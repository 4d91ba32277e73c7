/*
 * Bundle for a bulk product export: products, variants, modifier groups, options and categories,
 * each list starting empty.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.DTOs;

public class ProductBulkExportDTO
{
    public List<ProductDTO> Products { get; set; } = new List<ProductDTO>();
    public List<VariantDTO> Variants { get; set; } = new List<VariantDTO>();
    public List<ModifierGroupDTO> ModifierGroups { get; set; } = new List<ModifierGroupDTO>();
    /// <summary>
    /// Options travel as entities, not DTOs.
    /// </summary>
    public List<ModifierOption> ModifierOptions { get; set; } = new List<ModifierOption>();
    public List<CategoryDTO> Categories { get; set; } = new List<CategoryDTO>();
}
