/*
 * Category shape sent by the API; AutoMapperProfiles fills it from the Category entity by matching
 * property names.
 */
namespace MenuOnlineFendanix.DTOs;

public class CategoryDTO
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int? ParentId { get; set; }
    public string? Icon { get; set; }
    public int? Ordering { get; set; }
    public bool? Enabled { get; set; }
    public bool? DefaultMenuSelected { get; set; }
    public string? NameToPrint { get; set; }
}
