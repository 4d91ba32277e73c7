/*
 * Sets one product's ordering; a null Ordering is allowed.
 */
namespace MenuOnlineFendanix.DTOs;

public class ProductDashboardUpdateOrderingDTO
{
    public int Id { get; set; }
    public int? Ordering { get; set; }
}
