/*
 * Links one order line to a chosen modifier option and its group by ids.
 */
namespace MenuOnlineFendanix.Entities
{
    public class OrderDetailModifier
    {
        public int Id { get; set; }
        public int OrderDetailsId { get; set; }
        public int ModifierGroupId { get; set; }
        public int ModifierOptionId { get; set; }
    }
}
