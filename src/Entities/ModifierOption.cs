/*
 * Describes one option within a modifier group, with name and description set through the
 * translation interface methods and a price that the group can override.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class ModifierOption : ITranslatableEntity, IBaseEntity
    {
        public int Id { get; set; }
        [StringLength(500)]
        public string Name { get; set; }
        [StringLength(1000)]
        public string Description { get; set; }
        private decimal price;
        public decimal Price
        {
            // The stored price is used only when no group is loaded or its ExtraPrice is null or
            // zero; e.g. group ExtraPrice 1.50 makes every option read 1.50 whatever was set,
            // while ExtraPrice 0 falls back to the option's own price.
            get => ModifierGroup != null && ModifierGroup.ExtraPrice.GetValueOrDefault() != 0
                ? ModifierGroup.ExtraPrice.GetValueOrDefault() : price;
            set
            {
                // Setting always writes the backing field, so a group override hides but never
                // erases the option's own price.
                price = value;
            }
        }
        public int ModifierGroupId { get; set; }
        public bool enabled { get; set; } = true;
        public int? Ordering { get; set; }
        public ModifierGroup ModifierGroup { get; set; }
        public string? NameToPrint { get; set; }

        public void SetDescription(string value)
        {
            Description = value;
        }

        public void SetName(string value)
        {
            Name = value;
        }
    }
}
