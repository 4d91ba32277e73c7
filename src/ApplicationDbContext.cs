/*
 * Entity Framework Core context for one store's database; Program.cs builds one per request from
 * that store's connection string, and one per configured store at startup to create missing
 * tables. It exposes the order, menu, translation and settings tables, and gives the three product
 * link tables composite keys.
 */
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Entities.BusinessIntelligence;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix
{
    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // The link rows have no id of their own: the product and category ids together form
            // the key, so a product can be linked to a given category only once.
            modelBuilder.Entity<ProductCategory>().HasKey(x => new { x.ProductId, x.CategoryId });
            modelBuilder.Entity<ProductModifierGroup>().HasKey(x => new { x.ProductId, x.ModifierGroupId });
            modelBuilder.Entity<ProductVariant>().HasKey(x => new { x.ProductId, x.VariantId });
        }

        public DbSet<Order> Orders { get; set; }
        public DbSet<OrderDetails> OrderDetails { get; set; }
        public DbSet<OrderDetailModifier> OrderDetailModifier { get; set; }
        public DbSet<OrderDetailStatistics> OrderDetailStatistics { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<Category> Categories { get; set; }
        public DbSet<ProductCategory> ProductCategories { get; set; }
        public DbSet<ModifierGroup> ModifierGroups { get; set; }
        public DbSet<ModifierOption> ModifierOptions { get; set; }
        public DbSet<ProductModifierGroup> ProductModifierGroups { get; set; }
        public DbSet<Variant> Variants { get; set; }
        public DbSet<ProductVariant> ProductVariants { get; set; }
        public DbSet<Translation> Translations { get; set; }
        public DbSet<RestrictedFoodTimes> RestrictedFoodTimes { get; set; }
        public DbSet<SiteSettings> SiteSettings { get; set; }
    }
}
