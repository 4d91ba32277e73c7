/*
 * Records one product line of an order, keeping the product's name, price and category as text,
 * plus quantity and chosen modifiers.
 */
namespace MenuOnlineFendanix.Entities
{
    public class OrderDetails
    {
        public int Id { get; set; }
        public int? Product_id { get; set; }
        public string ProductName { get; set; }
        public decimal? Price { get; set; }
        public string Variants { get; set; }
        public int OrderId { get; set; }
        public string ProductCategory { get; set; }
        public int? Quantity { get; set; }
        public List<OrderDetailModifier> OrderDetailModifier { get; set; } = new List<OrderDetailModifier>();
    }
}
