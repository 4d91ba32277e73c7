/*
 * Product row of the dashboard's per-category list, carrying its ordering.
 */
namespace MenuOnlineFendanix.DTOs;

public class ProductDashboardListByCatDTO
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int? Ordering { get; set; }
    public string? Image { get; set; }
}
