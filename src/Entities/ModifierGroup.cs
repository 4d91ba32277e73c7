/*
 * Modifier group entity: a set of options that a product can offer, optionally layered on a base
 * group whose options come first.
 */
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class ModifierGroup
    {
        public int Id { get; set; }
        [StringLength(500)]
        public string? Label { get; set; }
        public string? OptionsGroup { get; set; }
        public int GroupStyle { get; set; }
        public bool GroupStyleClosed { get; set; }
        public int? Ordering { get; set; }
        public decimal? ExtraPrice { get; set; }
        public string? NameToPrint { get; set; }
        public bool? IsRequired { get; set; }
        /// <summary>
        /// Group whose options this group offers before its own.
        /// </summary>
        public int? ModifierGroupBaseId { get; set; }
        public ModifierGroup? ModifierGroupBase { get; set; }
        public List<ModifierOption> ModifierOptions { get; set; } = new List<ModifierOption>();

        public IEnumerable<ModifierOption> GetAllModifierOptionsIncludingBase()
        {
            // Base options come before the group's own, and duplicates stay: base A and B with own
            // C give A, B, C. With no base loaded, only C comes back, and a loaded base without
            // its options adds nothing.
            return (ModifierGroupBase?.ModifierOptions ?? Enumerable.Empty<ModifierOption>()).Concat(ModifierOptions);
        }
    }
}
