/*
 * Holds a product name, unit price, quantity and order date as one analytics row.
 */
using System;

namespace MenuOnlineFendanix.Entities
{
    public class ProductDetailForAnalytics
    {
        public string ProductName { get; set; }
        public double UnitPrice { get; set; }
        public int Quantity { get; set; }
        public DateTime OrderDate { get; set; }
    }
}
