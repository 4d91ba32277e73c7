/*
 * Links one product to one variant through ids and navigation properties.
 */
namespace MenuOnlineFendanix.Entities
{
    public class ProductVariant
    {
        public int ProductId { get; set; }
        public int VariantId { get; set; }

        public Product Product { get; set; }
        public Variant Variant { get; set; }
    }
}
