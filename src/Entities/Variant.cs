/*
 * Describes a variant with name, description, price, stock and a LogicalDeleted flag, linked to
 * products through ProductVariant rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class Variant
    {
        public int Id { get; set; }
        [StringLength(500)]
        public string Name { get; set; }
        [StringLength(1000)]
        public string Description { get; set; }
        public decimal Price { get; set; }
        public int Stock { get; set; }
        public bool LogicalDeleted { get; set; }
        /// <summary>
        /// Starts as an empty list, so links can be added without a null check.
        /// </summary>
        public List<ProductVariant> ProductVariants { get; set; } = new List<ProductVariant>();
    }
}
