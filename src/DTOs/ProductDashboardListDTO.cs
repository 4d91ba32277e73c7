/*
 * Product row of the dashboard's list, with its price, description and image.
 */
namespace MenuOnlineFendanix.DTOs;

public class ProductDashboardListDTO
{
    public int Id { get; set; }
    public string Name { get; set; }
    public decimal? Price { get; set; }
    public string? Description { get; set; }
    public string? Image { get; set; }
}
