/*
 * One modifier option's id, name and price for the API.
 */
namespace MenuOnlineFendanix.DTOs;

public class ModifierOptionDTO
{
    public int Id { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
}
