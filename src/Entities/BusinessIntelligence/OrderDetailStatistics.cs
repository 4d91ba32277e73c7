/*
 * Holds one order line flattened for statistics: product name, unit price, modifier group and
 * options as text, category, quantity, take-away flag and table number, with price, quantity and
 * table nullable.
 */
namespace MenuOnlineFendanix.Entities.BusinessIntelligence
{
    public class OrderDetailStatistics
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int OrderDetailsId { get; set; }
        public string ProductName { get; set; } = null!;
        public decimal? UnitPrice { get; set; }
        public string ModifierGroup { get; set; } = null!;
        public string ModifierOptions { get; set; } = null!;
        public string ProductCategory { get; set; } = null!;
        public int? Quantity { get; set; }
        public bool TakeAway { get; set; }
        public int? NumTable { get; set; }
    }
}
