/*
 * Variant data shape: an integer id, a name, an optional description, an optional price and an
 * integer stock count.
 */
namespace MenuOnlineFendanix.DTOs
{
    public interface IVariantDTO
    {
        int Id { get; set; }
        string Name { get; set; }
        string? Description { get; set; }
        decimal? Price { get; set; }
        int Stock { get; set; }
    }
}
