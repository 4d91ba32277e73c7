/*
 * Holds a menu category: length-limited name and description, an optional parent id, display
 * ordering and flags, and its product links.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class Category
    {
        public int Id { get; set; }
        [StringLength(500)]
        public string Name { get; set; }
        [StringLength(1000)]
        public string Description { get; set; }
        public int? ParentId { get; set; }
        public string? Icon { get; set; }
        public int? Ordering { get; set; }
        /// <summary>
        /// Nullable flags, but new instances start enabled and not default-selected.
        /// </summary>
        public bool? Enabled { get; set; } = true;
        public bool? DefaultMenuSelected { get; set; } = false;
        public string? NameToPrint { get; set; }
        public List<ProductCategory> ProductCategories { get; set; } = new List<ProductCategory>();
    }
}
