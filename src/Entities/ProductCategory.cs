/*
 * Links one product to one category by id, with navigation to each.
 */
namespace MenuOnlineFendanix.Entities
{
    public class ProductCategory
    {
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public Product Product { get; set; }
        public Category Category { get; set; }
    }
}
