/*
 * Modifier group as the API returns it; its options list starts empty rather than null.
 */
namespace MenuOnlineFendanix.DTOs;

public class ModifierGroupDTO
{
    public int Id { get; set; }
    public string? OptionsGroup { get; set; }
    /// <summary>
    /// Holds the base group's id, not the group; AutoMapperProfiles maps it from
    /// ModifierGroupBaseId.
    /// </summary>
    public int? ModifierGroupBase { get; set; }
    public string? Label { get; set; }
    public int GroupStyle { get; set; }
    public bool GroupStyleClosed { get; set; }
    public int? Ordering { get; set; }
    public decimal? ExtraPrice { get; set; }
    public string? NameToPrint { get; set; }
    public bool? IsRequired { get; set; }
    public List<ModifierOptionDTO> ModifierGroupOptions { get; set; } = new List<ModifierOptionDTO>();
}
