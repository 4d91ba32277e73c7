/*
 * Carries a variant's id, name, description, optional price, stock count and logical-delete flag.
 */
namespace MenuOnlineFendanix.DTOs;
using System.ComponentModel;

public class VariantDTO : IVariantDTO {
    public int Id { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// null! only silences the nullable warning; Description still starts out null.
    /// </summary>
    public string Description { get; set; } = null!;
    public decimal? Price { get; set; }

    public int Stock { get; set; }
    public bool LogicalDeleted { get; set; }
}
