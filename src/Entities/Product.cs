/*
 * Product entity, linked to categories, modifier groups and variants through the three link tables
 * keyed in ApplicationDbContext.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class Product
    {
        public int Id { get; set; }
        [StringLength(500)]
        public string Name { get; set; }
        [StringLength(1000)]
        public string? Description { get; set; }
        public decimal? Price { get; set; }
        public int? SellMinOptions { get; set; }
        public decimal? SellMinPrice { get; set; }
        public int? Ordering { get; set; }
        public bool? HideOptions { get; set; }
        public string? Image { get; set; }
        /// <summary>
        /// New products start enabled; RepositoryProducts.GetAllEnabled returns only the products
        /// still enabled.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public string? NameToPrint { get; set; }
        /// <summary>
        /// Link lists start empty, so an entity loaded without includes shows no links rather than
        /// null.
        /// </summary>
        public List<ProductCategory> ProductCategories { get; set; } = new List<ProductCategory>();
        public List<ProductModifierGroup> ProductModifierGroups { get; set; } = new List<ProductModifierGroup>();
        public List<ProductVariant> ProductVariants { get; set; } = new List<ProductVariant>();
    }
}
