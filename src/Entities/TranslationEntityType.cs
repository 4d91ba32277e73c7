/*
 * Kinds of entity a translation can target, numbered from Product = 1 through Category = 5, so no
 * member has the value 0.
 */
namespace MenuOnlineFendanix.Entities
{    
    public enum TranslationEntityType
    {
        Product = 1,
        ModifierGroup,
        ModifierOption,
        Variant,
        Category
    }
}
