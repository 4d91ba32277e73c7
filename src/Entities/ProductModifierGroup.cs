/*
 * Links a product to a modifier group by id and navigation, with a note and label per pairing.
 */
namespace MenuOnlineFendanix.Entities
{
    public class ProductModifierGroup
    {
        public int ModifierGroupId { get; set; }
        public ModifierGroup ModifierGroup { get; set; }
        public int ProductId { get; set; }
        public Product Product { get; set; }
        public string Note { get; set; }
        public string Label { get; set; }
    }
}
