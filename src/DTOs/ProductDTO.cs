/*
 * Product as the API returns it, with its categories, modifier groups and variants flattened from
 * the link tables.
 */
namespace MenuOnlineFendanix.DTOs;

public class ProductDTO
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string? Description { get; set; }
    public decimal? Price { get; set; }
    public int? SellMinOptions { get; set; }
    public decimal? SellMinPrice { get; set; }
    public int? Ordering { get; set; }
    public bool? HideOptions { get; set; }
    /// <summary>
    /// Holds the entity's single Image value; AutoMapperProfiles maps it to this name.
    /// </summary>
    public string? Images { get; set; }
    public bool Enabled { get; set; }
    public string? NameToPrint { get; set; }
    public List<CategoryDTO> Categories { get; set; } = new List<CategoryDTO>();
    public List<ModifierGroupDTO> ModifierGroups { get; set; } = new List<ModifierGroupDTO>();
    public List<VariantDTO> Variants { get; set; } = new List<VariantDTO>();
}
